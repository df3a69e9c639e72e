<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.DenyDialog" %>
<%@ Register TagPrefix="adm" Namespace="Bet.JellyPot.Admin" Assembly="Bet.JellyPot" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot</title><adm:AdminJsTagDialog runat="server" /></head>
<body>
<form runat="server">
<ab:Span id="lbErr" runat="server" />
</form>
</body>
</html>
