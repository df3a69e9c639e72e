<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.LangExi" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot – překlady</title></head>
<body>
<form runat="server">
<ab:Div id="divNoLangs" runat="server">Web nemá žádný jazyk.</ab:Div>
<ab:Div id="divNormal" runat="server">
  <h2>Export</h2>
  <asp:Button id="btExport" runat="server" Text="Exportovat texty" /> <ab:Span id="lbExportVysledek" runat="server" />
  <h2>Import</h2>
  <ab:Div id="divImportForm" runat="server">
    <input type="file" name="soub" /> <ab:StringSelect id="selImportLanguage" runat="server" />
    <asp:Button id="btImport" runat="server" Text="Importovat" />
  </ab:Div>
  <ab:Div id="divImportVysledek" runat="server"><ab:Span id="lbImportVysledek" runat="server" /></ab:Div>
</ab:Div>
</form>
</body>
</html>
