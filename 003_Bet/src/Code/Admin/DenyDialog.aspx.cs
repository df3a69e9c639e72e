/*
 * Shows why an admin action was refused: a login-expired text for anonymous users and a no-rights
 * text for anyone logged in.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.Security;


using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin {
public class DenyDialog : Page {

	protected Span	lbErr;

	protected override void OnLoad(EventArgs e) {

		JsJellyLib.UploadUtils.Register();

		if(Glob.User.isAnonymous) {
			lbErr.Text=TextUtils.GetAdminText("/LoginPage/LoginExpired");
		} else {
			lbErr.Text=TextUtils.GetAdminText("/LoginPage/NoRights");
		}

	}
}
}
