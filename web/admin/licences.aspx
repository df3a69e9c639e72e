<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.LicencesPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot – licence</title></head>
<body>
<form runat="server">
<table>
<tr><th class="c1">Doména</th><th class="c2">Platí od</th><th class="c3">Platí do</th><th class="c4">Stav</th></tr>
<ab:Span id="lbVysledek" runat="server" />
</table>
</form>
</body>
</html>
