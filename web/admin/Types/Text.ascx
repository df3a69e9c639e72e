<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.TextField" %>
<ab:Div id="divItem" runat="server">
  <label><ab:Span id="lbFieldTitle" runat="server" /></label> <ab:Span id="lbFieldDesc" runat="server" />
  <ab:TextArea id="txMain" runat="server" />
  <ab:Div id="lbRestHelp" runat="server">Nápověda k formátování</ab:Div>
  <ab:Div id="divErr" runat="server"><ab:Span id="lbErr" runat="server" /></ab:Div>
</ab:Div>
