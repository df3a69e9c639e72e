/*
 * Describes one user, either loaded from the users XML document or built as an anonymous user with
 * fixed rights. Get builds the object from the User element with the matching userID and caches it
 * for fifteen minutes, and the RemoveFromCache methods drop those entries. HaveRights decides
 * access from allow and deny lists, checking deny first. Each entry matches either a system group
 * through SysUserGroup or one of the user's own group names. When no users are defined at all,
 * RightsForNoUsers applies a looser rule instead.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Web;
using GalviRen;
using Bet.Xml;
using Bet.AppBase;

namespace Bet.JellyPot
{
    /// <summary>
    /// Informace o uzivateli a o nastaveni systemoveho pristupu.
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        #region Properties
        public int userID
        {
            get;
            protected set;
        }
        public string loginName
        {
            get;
            protected set;
        }
        /// <summary>
        /// Custom group names of the user, with duplicates collapsed. It stays null for Anonymous
        /// and AnonymousAllRigths, and GetGroups and MeetRight allow for that.
        /// </summary>
        protected HashSet<string> _groups;
        /// <summary>
        /// viz. _isCalculatedNonAnonymous
        /// </summary>
		public bool isAnonymous
        {
            get
            {
                // ID 0 means anonymous unless GetAnonymousWithGroups marked the user otherwise.
                // Any nonzero ID is never anonymous.
                return userID == 0 && !_isCalculatedNonAnonymous;
            }
        }
        /// <summary>
        /// Vraci prava uzivatele.
        /// </summary>
        public UserAccess access
        {
            get;
            protected set; 
        }
        public Rights rights
        {
            get;
            protected set;
        }
        public string[] GetGroups()
        {
            if (_groups == null)
                return new string[] { };
            return System.Linq.Enumerable.ToArray(_groups);
        }
        public DateTime timeLastLoginA
        {
            get;
            protected set;
        }
        public DateTime timeLastLoginB
        {
            get;
            protected set;
        }
        public DateTime timePwdChange
        {
            get;
            protected set;
        }
        public DateTime timeAccessChange
        {
            get;
            protected set;
        }
        protected UserData _userData = null;
        public UserData userData 
        {
            get
            {
                // Each read wraps the stored data in a new UserData object rather than handing out
                // the field itself.
                return new UserData(_userData);
            }
        }
        #endregion
        protected bool _isCalculatedNonAnonymous;
        protected UserInfo(Rights r)
        {
            loginName = "neznámý";
            userID = 0;
            rights = r;
            _userData = new UserData();
        }
        /// <summary>
        /// Missing date attributes fall back to DateTime.MinValue and access falls back to Denied.
        /// The comma-separated "groups" attribute is split and trimmed into the set.
        /// </summary>
        internal UserInfo(Bet.Xml.XmlDataElement x)
        {
            userID = Conv.ToInt(x, "userID");
            loginName = Conv.ToStringN(x, "login");
            rights = new Rights(Conv.ToInt(x, "rights"));
            access = Conv.ToEnum<UserAccess>(x, "access", UserAccess.Denied);
            timeAccessChange = XmlUtils.ParseDate(XmlUtils.Attribute(x, "timeAccessChange"), DateTime.MinValue);
            timePwdChange = XmlUtils.ParseDate(XmlUtils.Attribute(x, "timePwdChange"), DateTime.MinValue);
            timeLastLoginA = XmlUtils.ParseDate(XmlUtils.Attribute(x, "timeLastLoginA"), DateTime.MinValue);
            timeLastLoginB = XmlUtils.ParseDate(XmlUtils.Attribute(x, "timeLastLoginB"), DateTime.MinValue);
            if (_groups == null)
                _groups = new HashSet<string>();
            string[] groups = Strings.SplitAndTrim(Conv.ToString(x, "groups"), ",");
            foreach (string g in groups)
            {
                _groups.Add(g);
            }
        }
        /// <summary>
        /// Vraci info o uzivateli. Pokud to potrebuje, pouzije Cache.
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public static UserInfo Get(int userID)
        {
            UserInfo result = (UserInfo)HttpContext.Current.Cache[Ca.User + userID.ToString()];
            if (result == null)
            {
                XmlDocument xDoc = UserDbUtils.GetUsersXDoc();
                XmlNode xUser = xDoc.DocumentElement.SelectSingleNode(string.Format("/JellyPotData/Users/User[@userID=\"{0}\"]", userID));
                // Unknown IDs return null without caching, so each later call for them reads the
                // users document again.
                if (xUser == null)
                {
                    return null;
                }
                result = new UserInfo((Bet.Xml.XmlDataElement)(XmlElement)xUser);
                // Absolute fifteen-minute expiry with no sliding window, so a changed user is seen
                // at most that late unless RemoveFromCache is called.
                HttpContext.Current.Cache.Insert(Ca.User + userID.ToString(), result, null, DateTime.Now.AddMinutes(15), TimeSpan.Zero);
            }
            return result;
        }
        internal static void RemoveFromCache(int userID)
        {
            HttpContext.Current.Cache.Remove(Ca.User + userID.ToString());
        }
        internal static void RemoveAllFromCache()
        {
            // The \d? is optional, so the pattern matches any text containing Ca.User, whatever
            // follows it.
            CacheUtils.ClearCache(new System.Text.RegularExpressions.Regex(Ca.User + @"\d?"));
        }
        public static UserInfo AnonymousAllRigths
        {
            get
            {
                return new UserInfo(Rights.All);
            }
        }
        public static UserInfo Anonymous
        {
            get
            {
                return new UserInfo(Rights.None);
            }
        }
        /// <summary>
        /// Vytvori pro nepovedeneho nebo anonymniho uzivatele. Nastavi mu take
        /// seznam jeho skupni a mozna pozadovanou "pravdivost" vlastnosti IsAnonymous.
        /// </summary>
        /// <returns></returns>
        public static UserInfo GetAnonymousWithGroups(bool asNonAnonymous, string[] groups)
        {
            // groups must not be null, because the loop walks it. With no rights flags, this user
            // can match only "anybody", "user" when asNonAnonymous is true, and its listed group
            // names.
            var result = new UserInfo(Rights.None);
            result._groups = new HashSet<string>();

            result._isCalculatedNonAnonymous = asNonAnonymous;
            foreach (var g in groups)
            {
                result._groups.Add(g);
            }
            return result;
        }
        public bool HaveRights(string allowRights, string denyRights)
        {
            // Whitespace-only strings are treated as null, so a blank attribute behaves like a
            // missing one.
            if (allowRights != null && allowRights.Trim() == "")
                allowRights = null;
            if (denyRights != null && denyRights.Trim() == "")
                denyRights = null;
            return HaveRights(Strings.SplitAndTrim(allowRights, ","), Strings.SplitAndTrim(denyRights, ","));
        }
        /// <summary>
        /// Test, zda uzivatel (anonymni nebo povedeny) muze nekam vstoupit
        /// nebo neco zobrazit. 
        /// </summary>
        /// <param name="allowRights"></param>
        /// <param name="denyRights"></param>
        /// <returns>true, pokud je uzivatel opravnen; jinak false</returns>
        public bool HaveRights(string[] allowRights, string[] denyRights)
        {
            if (!LoginUtils.IsUsers())
            {
                return RightsForNoUsers(allowRights, denyRights);
            }
            // Deny is tested before allow, so a user in both lists is refused. Example: the editor
            // flag is set, deny is null and allow is ["admin","editor"]. The deny check returns
            // false, then allow returns true on "editor".
            if (MeetRight(denyRights, false))
            {
                return false;
            }
            return MeetRight(allowRights, true);
        }
        [HasTest("T1, T2")]
        protected bool MeetRight(string[] r, bool defValue)
        {
            // Null means no list and yields defValue: not denied, or allowed. An empty array skips
            // the loop and returns false, so an empty allow list refuses everyone.
            if (r == null)
            {
                return defValue;
            }
            bool accept = false;
            foreach (string rr in r)
            {
                accept = SysUserGroup.MeetRight(this, rr);
                // Custom group membership is tested with the HashSet's default, case-sensitive
                // comparer. It wins even when the system check failed, and the loop stops at the
                // first match.
                if (_groups != null && _groups.Contains(rr))
                {
                    accept = true;
                }
                if (accept)
                    break;
            }
            return accept;
        }
        protected bool RightsForNoUsers(string[] allowRights, string[] denyRights)
        {
            if (denyRights != null && Arr.Contains(denyRights, SysUserGroup.Anybody.name))
            {
                return false;
            }
            // The comparison goes through SysUserGroup's == operator with Case.Insenzitive, and it
            // refuses only when "nobody" is the sole allow entry.
            if (allowRights != null && allowRights.Length == 1 && allowRights[0] == SysUserGroup.Nobody)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Vraci true pokud uzivatel muze editovat dany objekt.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        internal bool HaveEditRights(XmlElement x)
        {
            // Each element carries its own editing rule in its attributes.
            string allow = XmlUtils.Attribute(x, "allowEditFor");
            string deny = XmlUtils.Attribute(x, "denyEditFor");            
            return HaveRights(allow, deny);
        }
    }
}
