<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.AdminToolsPage" %>
<%@ Register TagPrefix="adm" Namespace="Bet.JellyPot.Admin" Assembly="Bet.JellyPot" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot – nástroje</title><JPC:JsTag runat="server" /></head>
<body>
<form runat="server">
<ab:Div id="divNoLangs" runat="server">Web nemá žádný jazyk.</ab:Div>
<ab:Div id="divLangs" runat="server">
  <adm:Text runat="server" textValue="Zkontroluje textové soubory webu (texts/{0})." ComposeMethod="SetDesc" />
  <asp:Button id="btTxtCheck" runat="server" Text="Zkontrolovat textové soubory" />
  <ab:Span id="lbTxtCheckDetails" runat="server" />
  <ab:SimpleRepeater id="rpLog" runat="server"><Item><ab:RpItem runat="server" ManipulateMethod="SetErrCssClass" /> <ab:RpItem runat="server" Field="msg" /> <ab:RpItem runat="server" Field="details" /></Item></ab:SimpleRepeater>
</ab:Div>
<ab:Div id="divAdminLangs" runat="server">
  <asp:Button id="btTxtAdminCheck" runat="server" Text="Zkontrolovat texty administrace" />
  <ab:Span id="lbTxtAdminCheckDetails" runat="server" />
  <ab:SimpleRepeater id="rpAdminLog" runat="server"><Item><ab:RpItem runat="server" ManipulateMethod="SetErrCssClass" /> <ab:RpItem runat="server" Field="msg" /> <ab:RpItem runat="server" Field="details" /></Item></ab:SimpleRepeater>
</ab:Div>
<asp:Button id="btResave" runat="server" Text="Znovu uložit proměnné" /> <ab:Span id="lbResaveResult" runat="server" />
<asp:Button id="btCacheClear" runat="server" Text="Vyprázdnit cache" /> <ab:Span id="lbCacheClearResult" runat="server" />
</form>
</body>
</html>
