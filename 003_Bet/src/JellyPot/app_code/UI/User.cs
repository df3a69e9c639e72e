/*
 * A span that shows one field of the signed-in user. A field named "loginName", compared
 * case-insensitively, shows the login name; any other name is looked up in the user's data.
 * Anonymous visitors get no output at all, not even the empty span. When the user has no data,
 * Text keeps its previous value.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Bet.AppBase.UI;
using Bet.AppBase;
using GalviRen;

namespace Bet.JellyPot.UI {
    /// <summary>
    /// Summary description for User
    /// </summary>
    public class User : Span {
        protected string _field;
        public string field { get { return _field; } set { _field = value; } }

        protected override void Render(HtmlTextWriter w) {
            if (Glob.User.isAnonymous) {
                return;
            }
            if (field.Compare("loginName", Case.Insenzitive)) {
                this.Text = Glob.User.loginName;
            } else {
                UserData userData = Glob.User.userData;
                if (userData != null) {
                    this.Text = userData[field];
                }
            }
            base.Render(w);
        }
    }
}
