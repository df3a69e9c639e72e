<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.Users" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot – uživatelé</title><JPC:JsTag runat="server" /></head>
<body>
<form runat="server">
<ab:SimpleRepeater id="rpUsers" runat="server">
  <Header><table></Header>
  <Item><tr><td><a href="userEdit.aspx?id=<%# Eval("userID") %>"><%# Eval("loginName") %></a></td></tr></Item>
  <Footer></table></Footer>
</ab:SimpleRepeater>
<a href="userEdit.aspx">Přidat uživatele</a>
</form>
</body>
</html>
