<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.Login" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot – přihlášení</title></head>
<body>
<form runat="server">
<ab:Div id="divForm" runat="server">
  <label>Jméno <ab:Input id="txJmeno" runat="server" /></label>
  <label>Heslo <ab:Input id="txPwd" runat="server" /></label>
  <asp:Button id="btLogin" runat="server" Text="Přihlásit" />
</ab:Div>
<ab:Span id="lbWarn" runat="server" />
<ab:Span id="lbErr" runat="server" />
</form>
</body>
</html>
