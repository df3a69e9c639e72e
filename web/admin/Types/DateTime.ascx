<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.DateTimeField" %>
<ab:Div id="divItem" runat="server">
  <label><ab:Span id="lbFieldTitle" runat="server" /></label> <ab:Span id="lbFieldDesc" runat="server" />
  <ab:Input id="txDatum" runat="server" /> <ab:Input id="txCas" runat="server" />
  <ab:Div id="divErr" runat="server"><ab:Span id="lbErr" runat="server" /></ab:Div>
</ab:Div>
