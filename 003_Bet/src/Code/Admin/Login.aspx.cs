/*
 * Admin login page. On load it first handles error states chosen by the query string or by admin
 * being disabled, each with its own status code and with the form hidden. Otherwise it redirects
 * users who need no login or who already have editor rights. The login button checks a per-address
 * attempt delay kept in the ASP.NET cache, then the credentials. On success it redirects to the
 * saved return path if that path is valid, or else to the admin main page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Web.Security;

using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin {
public class Login : Page {

	protected Div	divForm;
	protected Input	txJmeno;
	protected Input	txPwd;
	protected Span	lbWarn;
	protected Button btLogin;
	protected Span	lbErr;

	/// <summary>
	/// Kept in view state so the return path read on first load is still there at the login
	/// postback.
	/// </summary>
	protected string	loginPath {
		get { return Conv.ToStringN(ViewState["loginPath"]); }
		set { ViewState["loginPath"]=value; }
	}

	protected override void OnInit(EventArgs e) {
		base.OnInit (e);
		btLogin.Click+=btLogin_Click;

		txPwd.isPassword  =true;

		// Logoff is handled in OnInit, before any load-time checks, and then redirects to a plain
		// login page.
		if(Page.Request.QueryString["a"]=="logoff") {
			LoginUtils.LogOff();
			RedirectUtils.Redirect(Glob.AppPath + Glob.AdminPath + "/login.aspx");
		}

	}




	protected override void OnLoad(EventArgs e) {

		int    erc   =Conv.ToInt(Page.Request.QueryString["e"]);
		if(Page.Request.QueryString["a"]=="deny" ) erc=3;

		// Example: ?a=deny sets erc to 3. An anonymous visitor on a site with user logins still
		// gets the form, while a logged-in user gets the 403 message.
		bool showDeny=erc==1 || (erc==3 && (!Glob.User.isAnonymous || !LoginUtils.IsUsers()) ) ;

		if(showDeny) {
			divForm .Visible=false;
			lbErr	.Visible=true;
			lbErr	.Text=TextUtils.GetAdminText("LoginPage/NoRights");
			Page.Response.StatusCode=403;
			return;
		}

		if(erc==2) {
			divForm .Visible=false;
			lbErr	.Visible=true;
			lbErr	.Text=TextUtils.GetAdminText("LoginPage/NotFound");
			Page.Response.StatusCode=404;
			return;
		}

		if(!Glob.IsAdminEnabled) {
			divForm .Visible=false;
			lbErr	.Visible=true;

			string text=TextUtils.GetAdminText("Main/AdminDeny");
			string textFromConfig=RuntimeConfig.Current.GetNodeValue("/Settings/Admin/@denyText");
			if(textFromConfig!="") text=textFromConfig;
			textFromConfig=RuntimeConfig.Current.GetNodeValue("/Settings/Admin/@denyTextNode");
			// A denyTextNode setting overrides both the built-in text and denyText, and is read in
			// the admin language.
			if(textFromConfig!="") text=TextUtils.GetText(Language.Get(Glob.AdminLang), textFromConfig);

			lbErr	.Text=text;
			Page.Response.StatusCode=403;
			return;
		}

		if(!IsPostBack) {
			AdwordsUtils.VerifyRegistration();

			if(!LoginUtils.IsUsers()) {
				Redirect();
			} else {
				loginPath=Conv.ToString(Page.Request.QueryString["wiredirpath"]);
				if(Glob.User.rights.isEditor) {
					Redirect();
				} else if(loginPath!=null && loginPath!="") {
					Page.Response.StatusCode=403;
				}
			}

		}


		// Click handlers run after OnLoad, so btLogin_Click can still show the warning that is
		// hidden here.
		lbWarn.Visible=false;
		lbErr	.Visible=false;



	}



	void btLogin_Click(object sender, EventArgs e) {

		TimeSpan loginTimeout=TimeSpan.FromSeconds(Glob.LoginTimeout);

		if(loginTimeout>TimeSpan.Zero) {
			string key=Ca.LoginTimeout + Page.Request.UserHostAddress;

			DateTime time = DateTime.MinValue;
			if(HttpContext.Current.Cache[key]!=null) {
				time=(DateTime)HttpContext.Current.Cache[key];
			}

			// Without a cache entry, time is DateTime.MinValue, so the first attempt passes.
			// Example: with a 5-second timeout, an attempt 3 s after the last allowed one is
			// refused and leaves the stored time unchanged.
			if(DateTime.Now-time < loginTimeout) {
				lbWarn.Visible=true;
				lbWarn.Text=TextUtils.GetAdminText("LoginPage/LoginTimeout");
				return;
			}


			HttpContext.Current.Cache.Insert(
					key,
					DateTime.Now, 
					null,
					DateTime.MaxValue,
					loginTimeout,
					System.Web.Caching.CacheItemPriority.NotRemovable, 
					null
				);

		}

		bool OK=LoginUtils.Login(txJmeno.Value, txPwd.Value);
		if(OK==true) {
			if(loginTimeout>TimeSpan.Zero) {
				string key=Ca.LoginTimeout + Page.Request.UserHostAddress;
				HttpContext.Current.Cache.Remove(key);
			}

			Redirect();
			return ;
		}
		lbWarn.Visible=true;
		lbWarn.Text=TextUtils.GetAdminText("LoginPage/BadPwd");
	}

	protected void Redirect() {
		if(RedirectUtils.IsValidRedirectUrl(loginPath)) {
			RedirectUtils.Redirect(loginPath);
		} else {
			RedirectUtils.Redirect(Glob.AppPath + Glob.AdminPath + "/main.aspx?w=1");
		}
	}


	protected override void OnPreRender(EventArgs e) {
		txPwd.Value="";
	}
}

}
