/*
 * Writes a sitemap url entry for a page whose address depends on a container variable, after
 * validating href in SetContent the same way map:A does. Render looks up the variable named by the
 * container attribute. A variable with its own language fixes the entry to that language, while no
 * variable or a language-neutral one gets one entry per configured language with alternate links.
 * The variable is passed to URL rewriting and supplies the lastmod time.
 */
namespace Bet.JellyPot.UI.SiteMap
{
  using System;
  using System.Text;
  using System.Web.UI;

  using GalviRen;

  public class AVar : BaseContainerable, IContainerable, ILinkControl, ILangContainerable
  {
	public string href { get; set; }
	public bool preservePath { get; set; }
	public bool preserveLangDir { get; set; }
	public bool? writeLastmod { get; set; }

	protected override void SetContent()
	{
	  if (Glob.runMode == RunMode.Development && !Strings.StartsWith_ext(this.href, "/"))
	  {
			string s = "Control map:AVar - adresa stranky musi byt uvedena absolutne z rootu webu s pocatecnim lomitkem (uvedena adresa: {0})";
			throw new CmsArgumentException(s, this.href);
	  }
	  bool fileExists = System.IO.File.Exists(Glob.LocalAppPath + this.href);
	  if (!fileExists && Glob.runMode == RunMode.Development)
	  {
			string s = "Control map:AVar - odkazovaná stránka na disku neexistuje.  (uvedena adresa: {0})";
			throw new CmsArgumentException(s, this.href);
	  }
	  if (!fileExists && Glob.runMode == RunMode.Release)
	  {
			ErrorUtils.EvidujChybu(ErrType.Chyba, "map:AVar - chybne uvedena adresa", string.Format("odkazovaná stránka na disku neexistuje. (uvedena adresa: {0})", this.href), null);
	  }
	}

	protected override void Render(HtmlTextWriter w)
	{
		StringBuilder sb = new StringBuilder();
		string nl = System.Environment.NewLine;

		Variable curContainer = ControlUtils.GetContainerVariable(this, this.container, NotFoundMode.ReturnNull, "(atribut Container)");
		
		LangDefinition [] langDefs = LangDefinition.GetAllDefinitions();
		Language defaultLang = Language.Empty;
		if (langDefs.Length > 0)
		  defaultLang = langDefs[0].lang;

		// A variable bound to a language overrides the first language definition as the default.
		if (curContainer != null && curContainer.lang != Language.Empty)
		  defaultLang = curContainer.lang;

		

		Url defUrl = CalculateHrefForMap(this, defaultLang, this.href, curContainer);

		// lastmod comes only from the container variable's change time, so without a variable none
		// is written even when requested.
		if (curContainer != null && this.HaveToWriteLastMod())
		{
		  DateTime lastModTime = curContainer.timeChanged;
		  if (lastModTime > DateTime.MinValue)
		  {
				sb.AppendFormat("  <lastmod>{1}</lastmod>{0}", nl, Conv.ToW3DateTime(curContainer.timeChanged));
		  }
		}

		// Alternate links and per-language entries are only produced when the variable does not
		// fix one language; otherwise a single entry at defUrl is written.
		if (langDefs.Length > 1 && (curContainer == null || curContainer.lang == Language.Empty))
		{
			foreach (LangDefinition langDef in langDefs)
			{
				Url url = CalculateHrefForMap(this, langDef.lang, this.href, curContainer);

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

		if (langDefs.Length > 1 && (curContainer == null || curContainer.lang == Language.Empty))
		{
		  foreach (LangDefinition langDef in langDefs)
		  {
				Url url = CalculateHrefForMap(this, langDef.lang, this.href, curContainer);

				w.Write("<url>{0}", nl);
				w.Write("  <loc>{1}</loc>{0}", nl, url.fullUrlWithServer);
				w.Write(sb);
				w.Write("</url>{0}", nl);
			}
		}
		else
		{
		  w.Write("<url>{0}", nl);
		  w.Write("  <loc>{1}</loc>{0}", nl, defUrl.fullUrlWithServer);
		  w.Write(sb);
		  w.Write("</url>{0}", nl);
		}

	}

	/// <summary>
	/// Same rule as in map:A but without the lastmodVars step: explicit writeLastmod, else the
	/// nearest enclosing UrlSet, else false.
	/// </summary>
	private bool HaveToWriteLastMod()
	{
	  if (writeLastmod == true)
		return true;
	  if (writeLastmod == false)
		return false;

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

	private static Url CalculateHrefForMap(ILinkControl c, Language lang, string href, Variable v)
	{
	  Url url = new Url(href);
	  url = HrefUtils.AdjustAppAndLang(c, url, lang);
	  // The container variable goes to the rewrite module in a one-element array, which holds null
	  // when no variable was found.
	  url = UrlRewriteModule.Current.CalculateUrl(lang, url, new Variable[] { v});
	  return url;
	}
  }
}
