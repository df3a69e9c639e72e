<%@ Page Language="C#" Inherits="Bet.JellyPot.Admin.ErrTest" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>JellyPot – o aplikaci</title></head>
<body>
<form runat="server">
<ab:Span id="lbVersionTable" runat="server" />
<h2>Zasílání chyb e-mailem</h2>
<JPC:Elem id="divEmailsTable" runat="server"><table><ab:Span id="lbMailTableContent" runat="server" /></table>
  <asp:Button id="btMail" runat="server" Text="Poslat testovací e-mail" /></JPC:Elem>
<JPC:Elem id="divNoEmails" runat="server">Adresy pro zasílání chyb nejsou nastaveny.</JPC:Elem>
<ab:Hidden id="hEd" runat="server" />
<ab:Span id="lbVysledek" runat="server" /> <ab:Span id="lbDetails" runat="server" />
<h2>Test chyb</h2>
<asp:Button id="btError" runat="server" Text="Vyvolat chybu" />
<asp:Button id="btWrongTypeError" runat="server" Text="Chyba typu proměnné" />
<asp:Button id="btUnvalidVarError" runat="server" Text="Neplatná proměnná" />
<asp:Button id="btCrawlerError" runat="server" Text="Chyba robota" />
<ab:Span id="lbErrVysledek" runat="server" />
</form>
</body>
</html>
