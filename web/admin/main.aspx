<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.Main" %>
<%@ Register TagPrefix="adm" Namespace="Bet.JellyPot.Admin" Assembly="Bet.JellyPot" %>
<%@ Register TagPrefix="adm" TagName="Vars" Src="Controls/Vars.ascx" %>
<%@ Register TagPrefix="adm" TagName="HeadCtrl" Src="Controls/HeadCtrl.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot – administrace</title><adm:AdminJsTag runat="server" /></head>
<body>
<form runat="server">
<adm:HeadCtrl runat="server" />
<div id="nav"><adm:Vars runat="server" /></div>
<div id="sizeBarA"></div>
<div id="content">
  <adm:MessageBox runat="server" />
  <ab:Div id="divPlace" runat="server" />
</div>
<div id="sizeBarB"></div>
</form>
</body>
</html>
