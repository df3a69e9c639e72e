using System.Web.UI;
using GalviRen;
using System;
using System.Web.UI.HtmlControls;

namespace Bet.JellyPot.UI {
	/// <summary>
	/// Ve svém těle generuje odkaz umožňující odhlášení uživatele. Pokud už uživatel přihlášený není, nic se nevytiskne.
	/// </summary>
	public class UserLogOut : BaseElem, ILinkControl {

		/// <summary>
		/// Obsahuje, kam má být uživatel po odhlášení nasměrován.
		/// </summary>
		public string logoutPath { get; set; }

		/// <summary>
		/// Pokud je tento atribut vyplněn na true, zkopíruje se do odchozí URL aktuální cesta
		/// </summary>
		public bool preservePath { get; set; }

		/// <summary>
		/// Pokud je tento atribut vyplněn na true a hodnota je zatím jiná než nastavena, nastaví se do odkazu korektní verze stránky v rámci lokalizace. Pokud je nastavení jazyka už korektní, stránka zůstane zachována. Při defaultním nastavení na false se všechny stránky implicitně vrací do defaultního jazyka.
		/// </summary>
		public bool preserveLangDir { get; set; }

		public UserLogOut() : base() {
			_tag = "a";
		}

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			if( Page.Request.QueryString["wiaction"] == "logoff") {
				LoginUtils.LogOff();
				string path = "";
				if (!logoutPath.IsNullOrEmpty()) {
					Url url = HrefUtils.CalculateHrefEvenEmpty(this, logoutPath);
					path = url.fullPath;
				}
				if (RedirectUtils.IsValidRedirectUrl(path)) {
					RedirectUtils.Redirect(path);
				} else {
					SecureUtils.Deny();
				}
			}
		}
		
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if (Glob.CurrentRequest.User.isAnonymous) {
				Visible = false;
				return;
			}
			Url url = Glob.CurrentRequest.originalUrl;
			url.query["wiaction"] = "logoff";
			setAtt("href", url.fullUrl);
		}

	}

}
