<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.ReferenceField" %>
<ab:Div id="divItem" runat="server">
  <label><ab:Span id="lbFieldTitle" runat="server" /></label> <ab:Span id="lbFieldDesc" runat="server" />
  <ab:JStringSelect id="selMain" runat="server" />
  <ab:Div id="divErr" runat="server"><ab:Span id="lbErr" runat="server" /></ab:Div>
</ab:Div>
