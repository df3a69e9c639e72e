<%@ Control Language="C#" %>
<%@ Implements Interface="Bet.JellyPot.Admin.ICustomField" %>
<%@ Import Namespace="Bet.JellyPot" %>
<script runat="server">
  // Vlastní editor zprávy (site.config: CustomField extra typu Article): kód zprávy, systémové pole code,
  // které běžný formulář needituje. Kód je nepovinný, nejvýš 20 písmen, číslic a pomlček.
  public void BindVariable(Variable v)
  {
    code.Value = v.GetField("code").Value(Glob.Lang);
  }

  public bool Validate(Variable v)
  {
    string s = (code.Value ?? "").Trim();
    bool ok = System.Text.RegularExpressions.Regex.IsMatch(s, "^[A-Za-z0-9-]{0,20}$");
    if (ok) v.SetFieldValue(Glob.Lang, "code", s);
    divErr.Visible = !ok;
    return ok;
  }
</script>
<ab:Div runat="server">
  <label>Kód zprávy</label> <span>nejvýš 20 písmen, číslic a pomlček</span>
  <ab:Input id="code" runat="server" />
  <ab:Div id="divErr" runat="server" Visible="false">Kód smí obsahovat jen písmena bez diakritiky, číslice a pomlčky (nejvýš 20).</ab:Div>
</ab:Div>
