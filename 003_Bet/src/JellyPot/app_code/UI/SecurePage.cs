/*
 * Guards a whole page by access rights. It registers itself during OnInit, then SetContent
 * evaluates the rights through SecureControlUtils. When access is denied, it either redirects to
 * notRightsPage or lets SecureUtils deny access. It renders no markup of its own, and
 * ParseChildren(true) makes inner markup parse as properties rather than child controls.
 * VerifyNotRightsPage checks the configured page and decides whether a redirect is possible.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Bet.AppBase.UI;
using GalviRen;
using System.IO;
using Bet.AppBase;
using System.Security.Cryptography;

namespace Bet.JellyPot.UI {
    [ParseChildren(true)]
    public class SecurePage : BaseContainerable, IContainerable, ISecureConteinerableControl, ISecureControl, ILangContainerable {
        #region Atributy

        public string visibleFor { get; set; }
        public string hiddenFor { get; set; }
        public bool withoutLogin { get; set; }
        public string notRightsPage { get; set; }

        #endregion


        #region Methods


        protected override void OnInit(EventArgs e) {
            //je třeba zaregistrovat ještě před content aby podle toho mohla fungovat render v potomcích
            base.OnInit(e);
            SecureControlUtils.RegisterSecurePage(this);
        }

        protected override void SetContent() {
            // When access is allowed, the Debug check still runs, so a misconfigured notRightsPage
            // shows up even on pages where no user is ever redirected.
            bool allow = SecureControlUtils.VyhodnotPrava(this);
            if (allow) {
                if (Glob.runMode == RunMode.Debug) {
                    VerifyNotRightsPage();
                }
                return;
            }

            if (VerifyNotRightsPage()) {
                // A redirect happens when withoutLogin is set, when LoginUtils.IsUsers() is false,
                // or when the user is not anonymous. Only an anonymous visitor on a site with
                // users, and without withoutLogin, gets Deny instead of the redirect.
                if (this.withoutLogin || !LoginUtils.IsUsers() || !Glob.User.isAnonymous) {
                    string page = LangUtils.TranslateUrl(Glob.AppPath + this.notRightsPage, Glob.Lang);
                    RedirectUtils.Redirect(page);
                    return;
                } else {
                    SecureUtils.Deny(); // deny SecureRegions
                }
            } else {
                // Without a usable notRightsPage, withoutLogin selects DenyForced, which according
                // to its comment denies the SecurePage as well as the SecureRegions.
                if (this.withoutLogin) {
                    SecureUtils.DenyForced(); // deny SecureRegions and SecurePage
                } else {
                    SecureUtils.Deny();
                }
            }
        }

        protected override void Render(HtmlTextWriter w) {
        }

        /// <summary>
        /// Returns false when notRightsPage is unset. The file checked is Glob.AppPath +
        /// notRightsPage, e.g. "/denied.aspx" appended to the application path. In Debug it throws
        /// if the value lacks a leading slash or the file is missing. In Release it skips the slash
        /// check, logs a configuration error for a missing file and returns false. Any other run
        /// mode returns true without checks.
        /// </summary>
        protected bool VerifyNotRightsPage() {
            if (this.notRightsPage == null) {
                return false;
            }
            bool ret = true;

            if (Glob.runMode == RunMode.Debug) {
                if(!this.notRightsPage.StartsWith_ext("/")) {
                    throw new CmsArgumentException("Control SecurePage, atribut notRightsPage: stránka musí být uvedena s počátečním (normálním) lomítkem z rootu aplikace.");
                }
                // FileUtils.FileExists - tu nemůžeme používat, vyhodí výjimku, když se soubor nenajde
                if (!File.Exists(HttpContext.Current.Server.MapPath(Glob.AppPath + this.notRightsPage))) {
                    throw new CmsArgumentException("Control SecurePage, atribut notRightsPage: odkazovanou stránku se nepodařilo nalézt.");
                }
            } else if (Glob.runMode == RunMode.Release) {
                if (!File.Exists(HttpContext.Current.Server.MapPath(Glob.AppPath + this.notRightsPage))) {
                    ErrorUtils.EvidujChybu(ErrType.AppConfiguration, "Chybně definovaná stránka notRightsPage",
                        string.Format("Control SecurePage, atribut notRightsPage: odkazovanou stránku {0} se nepodařilo nalézt.", this.notRightsPage));
                    ret = false;
                }
            }
            return ret;
        }

        #endregion
    }
}
