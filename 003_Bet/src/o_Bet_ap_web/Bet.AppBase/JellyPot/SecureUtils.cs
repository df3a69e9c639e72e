/*
 * Sends users who lack access to a login, no-rights or admin page, and evaluates visibility rules
 * for content. Deny picks the target from whether the user is anonymous and whether users are
 * defined. It prefers pages configured in RuntimeConfig and falls back to the admin login, while
 * the Forced variants skip the anonymous test. VyhodnotPrava turns visibleFor and hiddenFor into
 * group arrays through GetGroupNames and passes them to the current user's HaveRights. A rule is
 * either a comma-separated list of names or a dotted reference to a UserGroups field.
 */
using System;
using System.Web;
using System.Web.UI;
using Bet.Xml;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot
{
    /// <summary>
    /// Metody pro prihlaseni uzivatele a hlidani prav.
    /// </summary>
    public static class SecureUtils
    {
        public static string CustomLoginPageHref
        {
            get
            {
                // The callers treat both null and an empty string as "no page configured".
                return RuntimeConfig.Current.GetNodeValue("/Settings/Pages/Page[@type=\"login\"]/@href");
            }
        }
        public static string CustomNotRightsPageHref
        {
            get
            {
                return RuntimeConfig.Current.GetNodeValue("/Settings/Pages/Page[@type=\"notRights\"]/@href");
            }
        }

        /// <summary>
        /// Zavola se, pokud se uzivatel nema co zobrazit.
        /// Podle aktualniho pri kontextu bud posle na log stranku nebo vypise
        /// neopravneny pokus.
        /// </summary>
        public static void Deny()
        {
            // Only an anonymous visitor on a site with users is sent to log in. A logged-in user
            // goes to the no-rights page, and so does any visitor when no users are defined.
            if (Glob.User.isAnonymous && LoginUtils.IsUsers())
            {
                string urlLogin = CustomLoginPageHref;
                if (urlLogin != null && urlLogin != "")
                {
                    urlLogin = LangUtils.TranslateUrl(Glob.AppPath + urlLogin, Glob.Lang); 
                    // zkusim odstrihnout wiaction
                    Url url = Glob.CurrentRequest.originalUrl;
                    url.query.Remove("wiaction");
                    // The current URL, without its wiaction parameter, is passed URL-encoded as
                    // wiredirpath.
                    urlLogin = string.Format("{0}?{1}={2}", urlLogin, "wiredirpath", 
                        HttpContext.Current.Server.UrlEncode(url.fullUrl));
                    // redirect
                    RedirectUtils.Redirect(urlLogin);
                }
                else
                {
                    DenyAdmin();
                }
            }
            else
            {
                string urlNotRights = CustomNotRightsPageHref;
                if (urlNotRights != null && urlNotRights != "")
                {
                    urlNotRights = LangUtils.TranslateUrl(Glob.AppPath + urlNotRights, Glob.Lang);
                    RedirectUtils.Redirect(urlNotRights);
                }
                else
                {
                    DenyAdmin();
                }
            }
        }
        public static void DenyForced()
        {
            string urlNotRights = CustomNotRightsPageHref;
            if (urlNotRights != null && urlNotRights != "")
            {
                urlNotRights = LangUtils.TranslateUrl(Glob.AppPath + urlNotRights, Glob.Lang);
                RedirectUtils.Redirect(urlNotRights);
            }
            else
            {
                DenyAdminForced();
            }
        }
        /// <summary>
        /// Deny pro administraci.
        /// Pokud jsou upravena prava nebo neni k dispozici
        /// posle na jine misto. Jinak posle na login.
        /// </summary>
        public static void DenyAdmin()
        {
            // Anonymous users are redirected to the admin login with the raw request URL in
            // wiredirpath. Logged-in users are transferred to the same page with e=1 instead.
            if (Glob.User.isAnonymous)
            {
                string url = string.Format("{0}?{1}={2}", 
                    Glob.AppPath + Glob.AdminPath + "/login.aspx", 
                    "wiredirpath",
                    HttpContext.Current.Server.UrlEncode(HttpContext.Current.Request.RawUrl));
                RedirectUtils.Redirect(url);
            }
            else
            {
                RedirectUtils.Transfer(Glob.AppPath + Glob.AdminPath + "/login.aspx?e=1");
            }
        }
        public static void DenyAdminForced()
        {
            RedirectUtils.Transfer(Glob.AppPath + Glob.AdminPath + "/login.aspx?e=1");
        }
        public static void DenyDialog()
        {
            RedirectUtils.Transfer(Glob.AppPath + Glob.AdminPath + "/denyDialog.aspx");
        }
        public static void NotFoundAdmin()
        {
            JsUtils.ForgetAll();
            // Passes e=2 where the deny paths pass e=1.
            RedirectUtils.Transfer(Glob.AppPath + Glob.AdminPath + "/login.aspx?e=2");
        }
        public static void NotFound()
        {
            ErrorPages.GoTo404();
        }

		/// <summary>
		/// Vraci true/false podle prav uzivatele v jednom poli muze bylo 
		/// vybrano vic roli nebo zadna.
		/// </summary>
        /// <param name="lang"></param>
		/// <param name="visibleFor"></param>
		/// <param name="hiddenFor"></param>
		/// <param name="baseVar"></param>
        public static bool VyhodnotPrava(Language lang, string visibleFor, string hiddenFor, Variable baseVar)
		{
            // hiddenFor becomes the deny list and visibleFor the allow list. An empty visibleFor
            // gives null, which allows everyone unless hiddenFor matches.
            string[] deny = GetGroupNames(lang, hiddenFor, baseVar);

            string[] allow = GetGroupNames(lang, visibleFor, baseVar);

            return Glob.User.HaveRights(allow, deny);
		}

        internal static string[] GetGroupNames(Language lang, string groups, Variable baseVar)
        {
            // Null here means no restriction on that side of HaveRights.
            if (groups == null || groups == "")
                return null;
            string[] result = null;
            if (groups != null && groups.IndexOf(".") > -1)
            {
                IField field = null;
                string fieldName = null;
                if (groups.StartsWith("."))
                {
                    // A leading dot makes the reference relative to baseVar. With baseVar named
                    // article, ".meta.editors" is looked up as "article.meta.editors", while a
                    // single-segment reference is read from baseVar itself.
                    if (groups.IndexOf(".", 1) > -1)
                    {
                        fieldName = baseVar.name + groups;
                        try
                        {
                            // Lookup errors are ignored. A missing field becomes Field.EmptyField
                            // below and is reported by the CmsException that follows.
                            field = Variable.GetVarField(baseVar.name + groups);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        fieldName = baseVar.name + groups;
                        field = baseVar.GetField(Strings.Substring_ext(groups, 1, 0), NotFoundMode.Empty);
                    }
                }
                else
                {
                    fieldName = groups;
                    try
                    {
                        field = Variable.GetVarField(groups);
                    }
                    catch
                    {
                    }
                }
                if (field == null)
                {
                    field = Field.EmptyField;
                }

                try
                {
                    result = GetUserGroupsInField(lang, field);
                }
                catch (CmsArgumentException)
                {
                    // Names the field in the message: an empty-typed field is reported as
                    // nonexistent, and any other type is reported as not being UserGroups.
                    if (field.Type.isEmptyType)
                    {
                        throw new CmsException("Pro definici zabezpečení bylo použito neexistujici pole *{0}*.", fieldName);
                    }
                    else
                    {
                        throw new CmsException("Pole *{0}* použité pro definici zabezpečení musí být typu UserGroups.", fieldName);
                    }
                }
            }
            else
            {
                result = Strings.SplitAndTrim(groups, ",");
                // Plain names are checked against the configuration only in Development mode,
                // where undefined ones throw a CmsException that lists them.
                if (Glob.runMode == RunMode.Development)
                {
                    string[] notDefined = UserGroup.IsGroupsDefined(result);
                    if (notDefined.Length != 0)
                    {
                        throw new CmsException("Skupiny {0} použité pro definici zabezpečení nejsou definovány. ({1})", groups, string.Join(", ", notDefined));
                    }
                }
            }
            return result;
        }
        public static string[] GetUserGroupsInField(Language lang, IField f)
        {
            if (f == null)
                throw new CmsArgumentException("Pole nesmí být null.");
            if (f.Type.typeName != CmsFieldTypeName.UserGroups)
                throw new CmsArgumentException("Pole musí být typu UserGroups.");
            CmsFieldTypes.UserGroupsType ug = (CmsFieldTypes.UserGroupsType)f.Type;
            string[] groups = ug.Parse(f.Value(lang));
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
            // The output follows the set's member order, keeps only members, and returns the set's
            // own spelling. Example: members "admin,editors" and parsed values ["Editors","foo"]
            // give ["editors"].
            foreach (UserGroup g in UserGroup.GetUserGroupSet(ug.setName))
            {
                foreach (string gg in groups)
                {
                    if (Strings.Compare(g.name, gg, Case.Insenzitive))
                    {
                        result.Add(g.name);
                        break;
                    }
                }
            }
            return result.ToArray();
        }
	}
}
