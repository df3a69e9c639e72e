<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.EmailTestPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot – test e-mailů</title></head>
<body>
<form runat="server">
<JPC:Elem id="divFormList" runat="server"><table><ab:Span id="lbTable" runat="server" /></table>
  <label><ab:Check id="chVlastniEmail" runat="server" /> Poslat na adresu</label> <ab:Input id="txVlastniMail" runat="server" />
  <asp:Button id="btMail" runat="server" Text="Poslat testovací e-mail" /></JPC:Elem>
<JPC:Elem id="divNoForm" runat="server">Nejsou nastaveny žádné e-mailové formuláře.</JPC:Elem>
<ab:Hidden id="hEd" runat="server" />
<ab:Span id="lbTestWarn" runat="server" />
<ab:Span id="lbVysledek" runat="server" /> <ab:Span id="lbDetails" runat="server" />
</form>
</body>
</html>
