/*
 * Writes a list of language links for the current request. Each listed language other than the
 * current one becomes a link to the current URL translated into that language, and the current
 * language can also be written as plain text. Entries are joined by separator, can carry classes,
 * and are built into one string that Render writes.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using GalviRen;
using Bet.AppBase;
using System.Collections.Generic;


namespace Bet.JellyPot.UI {
public class LangSelector : Control {
	
	public string separator { get; set; }
	public bool writeCurrentLang { get; set; }
	public string tag { get; set; }
	public string langs { get ; set; }
	public string langClass { get; set; }
	public string currentLangClass { get; set; }
	public string langClassPrefix { get; set; }

	protected override void OnPreRender(EventArgs e) {
		// zde nepotrebuju
	}
	
	protected override void Render(HtmlTextWriter w) {
		if(Glob.runMode == RunMode.Develop)
			VerifyLangDefinition();
		
		LangDefinition[] langs_defs = GetLangs();
		
		StringBuilder sb = new StringBuilder();
		// Despite its name, this is true once any entry has been written, so separator goes only
		// between entries.
		bool firstlang = false;

		Url original_url = Glob.CurrentRequest.url;
		Variable mainVariable =  Glob.CurrentRequest.mainVariable;

		foreach(LangDefinition l in langs_defs) {
			if(Glob.Lang == l.lang) {
				if(writeCurrentLang) {
					if(firstlang && separator != null)
						sb.Append(separator);
									
					string ctag = tag;
					if(ctag == null || ctag == "")
						ctag = "span";					

					var classes = new List<string>();
					if(currentLangClass != null)
						classes.Add(currentLangClass);
					if(langClassPrefix != null)
						classes.Add(langClassPrefix + l.name);
					// For example, currentLangClass "act", langClassPrefix "lang-" and name "en"
					// give class="act lang-en". With neither set, no class attribute is written.
					string classesStr = (classes.Count == 0 ? "" : String.Format(" class=\"{0}\"", Strings.Join(" ", classes.ToArray())));

					sb.AppendFormat("<{0}{1}>{2}</{0}>", ctag, classesStr, l.title);
					firstlang = true;
				}
			} else {
				if(firstlang && separator != null)
					sb.Append(separator);

				original_url = original_url.GetTranslation(l.lang);
				
				// prepocitat na clearurl
				Url clear_original_url;
				// A main variable with id -1 is handled like no main variable.
				if(mainVariable != null && mainVariable.id != -1) {
					// segment
					clear_original_url = UrlRewriteModule.Current.CalculateUrl(l.lang, original_url, mainVariable);
				} else {
					// není segment
					clear_original_url = UrlRewriteModule.Current.CalculateUrl(l.lang, original_url);
				}

				// The href is absolute only when the translated URL lands on another server name;
				// otherwise it is the full URL without the server.
				string href = (original_url.fullServerName != clear_original_url.fullServerName ? clear_original_url.fullUrlWithServer : clear_original_url.fullUrl);

				var classes = new List<string>();
				if(langClass != null)
					classes.Add(langClass);
				if(langClassPrefix != null)
					classes.Add(langClassPrefix + l.name);
				string classesStr = (classes.Count == 0 ? "" : String.Format(" class=\"{0}\"", Strings.Join(" ", classes.ToArray())));

				// Without tag, the classes go on the a element; with tag, they go on the wrapping
				// element.
				if(tag == null || tag == "") {
					sb.AppendFormat("<a href=\"{1}\"{2}>{3}</a>", tag, href, classesStr, l.title);
				} else {
					sb.AppendFormat("<{0}{2}><a href=\"{1}\">{3}</a></{0}>", tag, href, classesStr, l.title);
				}
				
				firstlang = true;
			}
		}
		
		w.Write(sb.ToString());
	}
	
	protected LangDefinition[] GetLangs() {
		// Null langs means every configured language. Otherwise, names in the comma list that have
		// no definition are skipped here, while VerifyLangDefinition throws on them in Develop
		// mode.
		if (langs == null)
			return LangUtils.GetLangDefinitions();
			
		List<LangDefinition> list = new List<LangDefinition>();
		foreach(string str in Strings.SplitAndTrim(langs, ",")) {
			LangDefinition ld = LangUtils.GetLangDefinition(str);
			if(ld != null)
				list.Add(ld);
		}

		return list.ToArray();
	}
	
	protected void VerifyLangDefinition() {
		if(langs == null)
			return;
		if(langs.Trim() == "")
			throw new CmsArgumentException("Pokud je uveden atribut *langs* controlu *LangSelector*, musí obsahovat alespoň jeden jazyk.");

		string[] lname = Strings.SplitAndTrim(langs, ",");
		foreach(string s in lname) {
			if(LangUtils.GetLangDefinition(s) == null)
				throw new CmsArgumentException("V atributu *langs* controlu *LangSelector* je uveden neplatný jazyk *{0}*.", s);
		}
	}
}}
