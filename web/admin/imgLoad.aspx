<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.ImgLoad" %>
<%@ Register TagPrefix="adm" Namespace="Bet.JellyPot.Admin" Assembly="Bet.JellyPot" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot – obrázek</title><adm:AdminJsTagDialog runat="server" /></head>
<body>
<form runat="server">
<ab:Span id="lbImgTag" runat="server" />
<ab:Span id="lbInfo" runat="server" />
<ab:Span id="mDelete" runat="server">Smazat</ab:Span>
<ab:Div id="divAlt" runat="server"><label>Popis <ab:Input id="txAlt" runat="server" /></label></ab:Div>
<adm:Text id="lbSelectImg" runat="server" textValue="Vybrat obrázek" />
</form>
</body>
</html>
