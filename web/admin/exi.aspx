<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.Exi" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot – export a import</title><JPC:JsTag runat="server" /></head>
<body>
<form runat="server">
<h2>Export</h2>
<ab:Div id="divExplicitMode" runat="server">Exportují se jen vybrané proměnné.</ab:Div>
<ab:Div id="divExportOnly" runat="server">Export je omezen nastavením.</ab:Div>
<asp:Button id="btExport11" runat="server" Text="Export 1.1" /> <asp:Button id="btExport21" runat="server" Text="Export 2.1" /> <asp:Button id="btExport22" runat="server" Text="Exportovat" />
<ab:Span id="lbExportVysledek" runat="server" />
<h2>Import</h2>
<ab:Div id="divImportSkipDelete" runat="server">Import nemaže stávající obsah.</ab:Div>
<ab:Div id="divImportForm" runat="server">
  <input type="file" name="soub" />
  <label><ab:Check id="chTestOnly" runat="server" /> Jen vyzkoušet</label>
  <asp:Button id="btImport" runat="server" Text="Importovat" />
</ab:Div>
<ab:Div id="divImportVysledek" runat="server">
  <ab:Span id="lbImportVysledek" runat="server" />
  <ab:SimpleRepeater id="rpCheckImport" runat="server"><Item><ab:RpItem runat="server" ManipulateMethod="SetErrCssClass" /> <ab:RpItem runat="server" Method="GetHead" /> <ab:RpItem runat="server" Method="GetDetails" /></Item></ab:SimpleRepeater>
</ab:Div>
</form>
</body>
</html>
