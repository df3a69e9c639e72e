<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.ImgColLoad" %>
<%@ Register TagPrefix="adm" Namespace="Bet.JellyPot.Admin" Assembly="Bet.JellyPot" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot – obrázky</title><adm:AdminJsTagDialog runat="server" /></head>
<body>
<form runat="server">
<p>Vyberte obrázky k nahrání.</p>
</form>
</body>
</html>
