/*
 * Writes one sitemap url entry for the page given by href and validates that href when the control
 * loads. In development a relative href or a missing file throws; in release a missing file is
 * only logged. Render builds the link for each configured language through CalculateHrefForMap. It
 * adds a lastmod element when HaveToWriteLastMod agrees, taking the time from the variables named
 * in lastmodVars.
 */
namespace Bet.JellyPot.UI.SiteMap
{
  using System;
  using System.Text;
  using System.Web;
  using System.Web.UI;

  using GalviRen;

  public class A : Control, ILinkControl, ILangContainerable
  {
	public string href { get; set; }
	public bool preservePath { get; set; }
	public bool preserveLangDir { get; set; }
	public bool? writeLastmod { get; set; }
	public string lastmodVars { get; set; }

	protected override void OnLoad(EventArgs e)
	{
	  // Only development rejects an href without a leading slash; release goes straight to the
	  // file check.
	  if (Glob.runMode == RunMode.Development && !Strings.StartsWith_ext(this.href, "/"))
	  {
			string s = "Control map:A - adresa stranky musi byt uvedena absolutne z rootu webu s pocatecnim lomitkem (uvedena adresa: {0})";
			throw new CmsArgumentException(s, this.href);
	  }
	  bool fileExists = System.IO.File.Exists(Glob.LocalAppPath + this.href);
	  if (!fileExists && Glob.runMode == RunMode.Development)
	  {
			string s = "Control map:A - odkazovaná stránka na disku neexistuje.  (uvedena adresa: {0})";
			throw new CmsArgumentException(s, this.href);
	  }
	  if (!fileExists && Glob.runMode == RunMode.Release)
	  {
			ErrorUtils.EvidujChybu(ErrType.Chyba, "map:A - chybne uvedena adresa", string.Format("odkazovaná stránka na disku neexistuje. (uvedena adresa: {0})", this.href), null);
	  }
	}

	private bool HaveToWriteLastMod()
	{
	  // An explicit writeLastmod decides first; otherwise a lastmodVars value turns it on, and
	  // failing that the nearest enclosing UrlSet found through the naming containers decides,
	  // with no UrlSet meaning no lastmod.
	  if (writeLastmod == true)
		return true;
	  if (writeLastmod == false)
		return false;
	  if (!Strings.IsNullOrEmpty(this.lastmodVars))
		return true;

	  System.Web.UI.Control activeControl = this.NamingContainer;
	  while (activeControl != null)
	  {
		if (activeControl is UrlSet)
		  break;
		activeControl = activeControl.NamingContainer;
	  }

	  if (activeControl == null)
		return false;

	  if (activeControl is UrlSet == false)
		return false;

	  return ((UrlSet)activeControl).writeLastmod;
	}

	private DateTime GetLastModTime()
	{
	  // Also reached when writeLastmod is true but lastmodVars is blank.
	  if (Strings.IsNullEmptyOrWhite(this.lastmodVars))
		throw new CmsArgumentException("Control <map:A>. Pokud je určeno, že se má zapisovat lastmod, pak je potřeba atributem *lastmodVars* určit proměnnou (proměnné), od které bude čas poslední modifikace odvozen.");

	  // The comma-separated names are trimmed and the latest change time among them is kept, e.g.
	  // variables changed at T1 and at a later T2 give T2; an unknown name throws.
	  string[] arVarNames = Strings.SplitAndTrim(lastmodVars, ",");
	  DateTime lastModTime = DateTime.MinValue;
	  foreach (string varName in arVarNames)
	  {
		Variable v;
		try
		{
		  v = Variable.Get(varName);
		}
		catch (CmsVariableNameException)
		{
		  throw new CmsArgumentException("Control <map:A>: proměnná *{0}* uvedená v atributu lastmodVars není definovaná.", varName);
		}
		lastModTime = DateUtils.GetGreater(lastModTime, v.timeChanged);
	  }

	  return lastModTime;
	}

	protected override void Render(HtmlTextWriter w)
	{
	  StringBuilder sb = new StringBuilder();
	  string nl = System.Environment.NewLine;

	  LangDefinition[] langDefs = LangDefinition.GetAllDefinitions();

	  // The first language definition counts as the default; with none, Language.Empty is used and
	  // a single url entry is written.
	  Language defaultLang = Language.Empty;
	  if (langDefs.Length > 0)
		defaultLang = langDefs[0].lang;

	  Url defUrl = CalculateHrefForMap(this, defaultLang, this.href);

	  if (this.HaveToWriteLastMod())
	  {
		DateTime lastModTime = this.GetLastModTime();
		if (lastModTime > DateTime.MinValue)
		{
		  sb.AppendFormat("  <lastmod>{1}</lastmod>{0}", nl, Conv.ToW3DateTime(lastModTime));
		}
	  }

	  // The alternates block is built once and shared: each language gets a link, its related
	  // language codes reuse the same URL, and x-default points at the default language URL. With
	  // two languages this yields two url entries, each listing both alternates plus x-default.
	  if (langDefs.Length > 1)
	  {
		foreach (LangDefinition langDef in langDefs)
		{
		  Url url = CalculateHrefForMap(this, langDef.lang, this.href);

		  sb.AppendFormat("  <xhtml:link rel=\"alternate\" hreflang=\"{2}\" href=\"{1}\" />{0}", nl, url.fullUrlWithServer, langDef.lang.name);
		  if (langDef.relatedLangs != null)
		  {
			foreach (string lang in langDef.relatedLangs)
			{
			  sb.AppendFormat("  <xhtml:link rel=\"alternate\" hreflang=\"{2}\" href=\"{1}\" />{0}", nl, url.fullUrlWithServer, lang);
			}
		  }
		}
		sb.AppendFormat("  <xhtml:link rel=\"alternate\" hreflang=\"x-default\" href=\"{1}\" />{0}", nl, defUrl.fullUrlWithServer);
	  }

	  if (langDefs.Length > 1)
	  {
		foreach (LangDefinition langDef in langDefs)
		{
		  Url url = CalculateHrefForMap(this, langDef.lang, this.href);

		  w.Write("<url>{0}", nl);
		  w.Write("  <loc>{1}</loc>{0}", nl, url.fullUrlWithServer);
		  w.Write(sb.ToString());
		  w.Write("</url>{0}", nl);
		}
	  }
	  else
	  {
		w.Write("<url>{0}", nl);
		w.Write("  <loc>{1}</loc>{0}", nl, defUrl.fullUrlWithServer);
		w.Write(sb.ToString());
		w.Write("</url>{0}", nl);
	  }
	}

	private static Url CalculateHrefForMap(ILinkControl c, Language lang, string href)
	{
	  Url url = new Url(href);
	  // App and language adjustment comes before URL rewriting, so the rewrite module gets the
	  // adjusted path.
	  url = HrefUtils.AdjustAppAndLang(c, url, lang);
	  url = UrlRewriteModule.Current.CalculateUrl(lang, url);
	  return url;
	}
  }
}
