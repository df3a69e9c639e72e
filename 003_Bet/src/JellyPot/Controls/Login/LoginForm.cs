using System.Web.UI;
using GalviRen;
using System;
using System.Web.UI.HtmlControls;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI {
	/// <summary>
	/// Control zobrazující formulář dle stavu přihlášení uživatele a umožňuje tomuto uživateli se přihlásit, odhlásit a změnit heslo.
	/// </summary>
	public class LoginForm : UserControl, ILinkControl {

		protected Elem divLoginForm;
		protected Input txLogin;
		protected Input txPwd;
		protected BtInput btLogin;
		protected Elem errBadLogin;
		protected Check chPermanentLogin;
		protected Elem divLogoffForm;
		protected BtInput btLogoff;
		protected BtInput btToChPwd;
		protected Elem errPwdOk;
		protected Elem divChPwdForm;
		protected Input txPwdOld;
		protected Input txPwdNew1;
		protected Input txPwdNew2;
		protected BtInput btChPwd;
		protected Elem errBadOldPwd;
		protected Elem errBadNewPwd;
		protected Elem errBadPwdMatch;

		protected string loginPath {
			get { return Conv.ToStringN(ViewState["loginPath"]); }
			set { ViewState["loginPath"] = value; }
		}
		/// <summary>
		/// Defaultni URL, na kterou se ma uzivatel presmerovat v pripade, ze loginPath neni urcena
		/// </summary>
		public string defaultLoginPath { get; set; }

		/// <summary>
		/// Pokud je tento atribut vyplněn na true, zkopíruje se do odchozí URL aktuální cesta
		/// </summary>
		public bool preservePath { get; set; }

		/// <summary>
		/// Pokud je tento atribut vyplněn na true a hodnota je zatím jiná než nastavena, nastaví se do odkazu korektní verze stránky v rámci lokalizace. Pokud je nastavení jazyka už korektní, stránka zůstane zachována. Při defaultním nastavení na false se všechny stránky implicitně vrací do defaultního jazyka.
		/// </summary>
		public bool preserveLangDir { get; set; }


		protected override void OnInit(EventArgs e) {
			this.btLogin.Click		+= new EventHandler(btLogin_Click);
			this.btLogoff.Click		+= new EventHandler(btLogoff_Click);
			this.btToChPwd.Click	+= new EventHandler(btToChPwd_Click);
			this.btChPwd.Click		+= new EventHandler(btChPwd_Click);
			this.txPwd.isPassword = true;
			this.txPwdOld.isPassword = true;
			this.txPwdNew1.isPassword = true;
			this.txPwdNew2.isPassword = true;
			this.divChPwdForm.EnableViewState = true;
			this.divLoginForm.EnableViewState = true;
			this.divLogoffForm.EnableViewState = true;
		}
		
		protected override void OnLoad(EventArgs e) {
			if (!this.Page.IsPostBack) {
				divLoginForm.Visible = Glob.User.isAnonymous;
				divLogoffForm.Visible = !Glob.User.isAnonymous;
				divChPwdForm.Visible = false;
				loginPath = Conv.ToString( this.Page.Request.QueryString["wiredirpath"] );
			}
			errBadLogin.Visible = false;
			errBadOldPwd.Visible = false;
			errBadNewPwd.Visible = false;
			errBadPwdMatch.Visible = false;
			errPwdOk.Visible = false;
		}

		protected override void OnPreRender(EventArgs e) {
			txPwd.Value = "";
			txPwdNew1.Value = "";
			txPwdNew2.Value = "";
			txPwdOld.Value = "";
		}


		private void btLogin_Click (object sender, EventArgs e) {
			bool perm = chPermanentLogin != null && chPermanentLogin.Value;
			bool res = LoginUtils.Login(txLogin.Value,txPwd.Value, perm);
			if (res) {
				txLogin.Value = "";
				divLoginForm.Visible = Glob.User.isAnonymous;
				divLogoffForm.Visible = !Glob.User.isAnonymous;
				if (RedirectUtils.IsValidRedirectUrl(loginPath)) {
					RedirectUtils.Redirect(loginPath);
				} else if ( !defaultLoginPath.IsNullOrEmpty()) {
					Url url = new Url(defaultLoginPath);
					Language lang = Glob.Lang;
					url = HrefUtils.AdjustAppAndLang((ILinkControl)this, url, lang);
					url = UrlRewriteModule.Current.CalculateUrl(lang, url);
					if (RedirectUtils.IsValidRedirectUrl(url.fullPath)) {
						RedirectUtils.Redirect( url.fullPath );
					}
				}
			}
			else
				errBadLogin.Visible = true;
		}

		private void btLogoff_Click (object sender, EventArgs e) {
			LoginUtils.LogOff();
			divLoginForm.Visible = Glob.User.isAnonymous;
			divLogoffForm.Visible = !Glob.User.isAnonymous;
		}

		private void btToChPwd_Click (object sender, EventArgs e) {
			if( !Glob.User.isAnonymous ) {
				divLogoffForm.Visible = false;
				divChPwdForm.Visible = true;
			}
		}

		protected bool IsChPwdValid() {
			bool valid = true;
			bool v1 = UserDbUtils.VerifyPwd(txPwdOld.Value);
			if (!v1) {
				errBadOldPwd.Visible = true;
			}
			ControlUtils.MarkAsValid(txPwdOld, v1);
			valid &= v1;

			v1 = true;
			string newPwd = txPwdNew1.Value;
			if (newPwd.Length < 3) {
				v1 = false;
				errBadNewPwd.Visible = true;
			}
			valid &= v1;
			ControlUtils.MarkAsValid(txPwdNew1, v1);

			v1 = true;
			if (txPwdNew1.Value.Trim() != txPwdNew2.Value.Trim()) {
				v1 = false;
				errBadPwdMatch.Visible = true;
			}
			valid &= v1;
			ControlUtils.MarkAsValid(txPwdNew2, v1);

			return valid;
		}

		private void btChPwd_Click (object sender, EventArgs e) {
			if (Glob.User.isAnonymous) {
				return;
			}
			if (!IsChPwdValid())
				return;
			UserDbUtils.EditPwd(Glob.User.userID, txPwdNew1.Value);
			divChPwdForm.Visible = false;
			divLogoffForm.Visible = true;
			errPwdOk.Visible = true;
		}



	}

}
