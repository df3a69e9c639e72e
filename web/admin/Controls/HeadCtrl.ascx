<%@ Control Language="C#" Inherits="Bet.JellyPot.Admin.HeadCtrl" %>
<ab:Div id="divIsUser" runat="server">
  <ab:Span id="lbUserName" runat="server" /> <a href="login.aspx?a=logoff">Odhlásit</a>
</ab:Div>
