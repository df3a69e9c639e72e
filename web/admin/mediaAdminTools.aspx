<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.MediaAdminToolsPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot – obrázky a soubory</title><JPC:JsTag runat="server" /></head>
<body>
<form runat="server">
<asp:Button id="btCheck" runat="server" Text="Zkontrolovat" /> <asp:Button id="btRepair" runat="server" Text="Opravit" />
<ab:Span id="lbCheckTitle" runat="server" /> <ab:Span id="lbCheckDetails" runat="server" />
<ab:SimpleRepeater id="rpLog" runat="server"><Item><ab:RpItem runat="server" ManipulateMethod="SetErrCssClass" /> <ab:RpItem runat="server" Field="msg" /> <ab:RpItem runat="server" Field="details" /></Item></ab:SimpleRepeater>
<ab:Div id="divTrashMove" runat="server">Nepoužité soubory se přesunou do koše.</ab:Div>
<ab:Div id="divTrashDelete" runat="server">Nepoužité soubory se smažou.</ab:Div>
<asp:Button id="btTrash" runat="server" Text="Odstranit nepoužité soubory" />
<ab:Span id="lbTrashTitle" runat="server" /> <ab:Span id="lbTrashDetails" runat="server" />
<ab:SimpleRepeater id="rpTrashLog" runat="server"><Item><ab:RpItem runat="server" ManipulateMethod="SetErrCssClass" /> <ab:RpItem runat="server" Field="msg" /> <ab:RpItem runat="server" Field="details" /></Item></ab:SimpleRepeater>
</form>
</body>
</html>
