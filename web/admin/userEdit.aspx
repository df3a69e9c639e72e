<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.UserEdit" %>
<%@ Register TagPrefix="adm" Namespace="Bet.JellyPot.Admin" Assembly="Bet.JellyPot" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot – uživatel</title><adm:AdminJsTagDialog runat="server" /></head>
<body>
<form runat="server">
<adm:MessageBox runat="server" />
<ab:Div id="divLoginName" runat="server"><label>Přihlašovací jméno <ab:Input id="txLoginName" runat="server" /></label>
  <ab:Div id="divErrLoginName" runat="server"><ab:Span id="lbErrLoginName" runat="server" /></ab:Div></ab:Div>
<ab:Div id="divPwd1" runat="server"><label>Heslo <ab:Input id="txPwd1" runat="server" isPassword="true" /></label>
  <ab:Div id="divErrPwd1" runat="server"><ab:Span id="lbErrPwd1" runat="server" /></ab:Div></ab:Div>
<ab:Div id="divPwd2" runat="server"><label>Heslo znovu <ab:Input id="txPwd2" runat="server" isPassword="true" /></label>
  <ab:Div id="divErrPwd2" runat="server"><ab:Span id="lbErrPwd2" runat="server" /></ab:Div></ab:Div>
<label><ab:Check id="chAccess" runat="server" /> Přístup povolen</label>
<ab:Div id="divEditor" runat="server">
  <label><ab:Check id="chIsEditor" runat="server" /> Editor</label>
  <label><ab:Check id="chIsAdmin" runat="server" /> Správce</label>
  <ab:Div id="divSysAdmin" runat="server"><label><ab:Check id="chIsSysAdmin" runat="server" /> Systémový správce</label></ab:Div>
</ab:Div>
<ab:Div id="divGroups" runat="server"><adm:DragRefColPicker id="selGroups" runat="server" /></ab:Div>
<adm:AdminButton id="btSave" runat="server" Text="Uložit" />
<adm:AdminButton id="btDelete" runat="server" Text="Smazat" />
<adm:AdminButton id="btCancel" runat="server" Text="Zpět" />
</form>
</body>
</html>
