using System.Web.UI;
using GalviRen;
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI {
	/// <summary>
	/// Control zajišťující registraci kusu JS kódu. Kód zadaný v těle se registruje do generátoru (JsDependenceModule), ze kterého je pak generován dynamický JS file. V základním nastavení se tento JS file vkládá do &lt;head&gt;, pokud se má vkládat jinam (div,span), je nutné nastavit atribut target.
	/// </summary>
	public class JsTag : Bet.AppBase.UI.JsTag {

		public bool writeSiteVars { get; set; }


		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if( writeSiteVars ) {
				string langDir = Glob.CurrentRequest.url.langDir;
				langDir = (langDir != null && langDir != "") ? ("/" + langDir) : langDir;
				JsUtils.RegisterJs("var siteVars = {{ server: \"{0}\", appPath: \"{1}\", lang: \"{2}\" }};",
					Glob.CurrentRequest.url.fullServerName, Glob.CurrentRequest.url.appPath, Glob.Lang.name);
			}
		}


	}
}
