<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.FileLoad" %>
<%@ Register TagPrefix="adm" Namespace="Bet.JellyPot.Admin" Assembly="Bet.JellyPot" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot – soubor</title><adm:AdminJsTagDialog runat="server" /></head>
<body>
<form runat="server">
<ab:Span id="lbFileIcon" runat="server" />
<ab:Span id="lbInfo" runat="server" />
<ab:Span id="mDelete" runat="server">Smazat</ab:Span>
<ab:Div id="divAlt" runat="server"><label>Popis <ab:Input id="txAlt" runat="server" /></label></ab:Div>
<adm:Text id="lbSelectFile" runat="server" textValue="Vybrat soubor" />
</form>
</body>
</html>
