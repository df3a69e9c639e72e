/*
 * Reads custom user groups and named sets of groups from the site configuration XML, building each
 * UserGroup from one config element. The static methods check whether names are defined, either as
 * UserGroup elements alone or also as SysUserGroup elements or system names. GetUserGroupSet
 * resolves a set's members attribute into group objects and caches the result per set name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Web;
using GalviRen;
using Bet.Xml;

namespace Bet.JellyPot
{
    /// <summary>
    /// Uzivatelska skupina
    /// </summary>
    public class UserGroup
    {
        protected string _name;
        public string name
        {
            get
            {
                return _name;
            }
        }
        protected string _title;
        public string title
        {
            get
            {
                // An empty title attribute falls back to the name.
                if (_title == "")
                {
                    return _name;
                }
                return _title;
            }
        }
        protected string _desc;
        public string desc
        {
            get
            {
                return _desc;
            }
        }
        protected UserGroup(XmlElement x)
        {
            // The element must have a name attribute, or reading Value throws
            // NullReferenceException.
            _name = x.Attributes["name"].Value;
            _title = XmlUtils.Attribute(x, "title");
            _desc = XmlUtils.Attribute(x, "desc");
        }
        #region static
        /// <summary>
        /// Looks only at UserGroup elements, while IsGroupDefined also accepts SysUserGroup
        /// elements.
        /// </summary>
        protected static bool IsUserGroupDefined(string name)
        {
            XmlNode n = SiteConfig.Current.GetNode("/UserGroupSets/UserGroup[@name=\"{0}\"]", name);
            return n != null;
        }
        /// <summary>
        /// Vraci true, pokud dana uzivatelska skupina je definovana v konfiguraci.
        /// </summary>
        /// <param name="name">jmeno hledene skupiny</param>
        /// <returns>true/false</returns>
        internal static bool IsGroupDefined(string name)
        {
            XmlNode n = SiteConfig.Current.GetNode("/UserGroupSets/UserGroup[@name=\"{0}\"]", name);
            if (n == null)
            {
                n = SiteConfig.Current.GetNode("/UserGroupSets/SysUserGroup[@name=\"{0}\"]", name);
            }
            return n != null;
        }
        public static bool IsSetDefined(string name)
        {
            XmlNode n = SiteConfig.Current.GetNode("/UserGroupSets/Set[@name=\"{0}\"]", name); 
            return n != null;
        }
        /// <summary>
        /// Skupiny, ktere nejsou definovane
        /// </summary>
        /// <param name="r">cele retezcova definice viz. IsGroupsDefined(string[])</param>
        public static string[] IsGroupsDefined(string r)
        {
            if (r == null || r == "")
                return new string[] { };
            return IsGroupsDefined(Strings.SplitAndTrim(r, ","));
        }
        /// <summary>
        /// Skupiny, ktere nejsou definovane. Systemove skupiny se povazuji za definovane.
        /// </summary>
        /// <param name="r">pole skupin k testovani</param>
        /// <returns>pole stringu reprezentujici nevyhovujici skupiny</returns>
        public static string[] IsGroupsDefined(string[] r)
        {
            if (r == null)
                return new string[] { };
            // A lone empty name is treated like no names at all.
            if (r.Length == 1 && r[0] == "")
                return new string[] { };

            List<string> result = new List<string>();
            foreach (string g in r)
            {
                bool ok = false;

                // System names use Case.Senzitive, and config names use XPath equality, which is
                // exact. Example: with "sales" defined, ["admin","sales","intern"] yields
                // ["intern"].
                if (SysUserGroup.IsSysGroupName(g, Case.Senzitive))
                {
                    ok = true;
                }

                if (IsUserGroupDefined(g))
                {
                    ok = true;
                }

                if (!ok)
                {
                    result.Add(g);
                }
            }
            return result.ToArray();
        }
        /// <summary>
        /// Vraci definici uzivatelskych skupin z konfigurace.
        /// Nevraci systemove skupiny.
        /// </summary>
        public static UserGroup[] GetUserGroups()
        {
            List<UserGroup> result = new List<UserGroup>();
            // Only UserGroup elements are read, so groups declared as SysUserGroup are left out.
            foreach (XmlElement x in SiteConfig.Current.GetNodes("/UserGroupSets/UserGroup"))
            {
                result.Add(new UserGroup(x));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Vraci pole uzivatelskych a systemovych skupin podle skupiny.
        /// </summary>
        /// <param name="setName"></param>
        /// <returns>pole skupin</returns>
        public static UserGroup[] GetUserGroupSet(string setName)
        {
            // One cache entry per set name, under Ca.GroupSet followed by the name.
            string s = Ca.GroupSet + setName;
            UserGroup[] groups = (UserGroup[])HttpContext.Current.Cache[s];
            if (groups == null)
            {
                List<UserGroup> list = new List<UserGroup>();
                string members = SiteConfig.Current.GetNodeValue("/UserGroupSets/Set[@name=\"{0}\"]/@members", setName);
                if (members != null && members != "")
                {
                    foreach (string x in Strings.SplitAndTrim(members, ","))
                    {
                        // Each member is looked up first as a UserGroup and then as a
                        // SysUserGroup. Names found as neither are skipped, and the rest keep the
                        // order of the members attribute.
                        XmlElement m = (XmlElement)SiteConfig.Current.GetNode("/UserGroupSets/UserGroup[@name=\"{0}\"]", x);
                        if (m == null)
                        {
                            m = (XmlElement)SiteConfig.Current.GetNode("/UserGroupSets/SysUserGroup[@name=\"{0}\"]", x);
                        }
                        if (m != null)
                        {
                            list.Add(new UserGroup(m));
                        }
                    }
                }
                groups = list.ToArray();
                // Sliding fifteen-minute expiry with no absolute limit, so a set read within every
                // fifteen minutes stays cached. An unknown or empty set is cached as an empty
                // array too.
                HttpContext.Current.Cache.Insert(s, groups, null, DateTime.MaxValue, TimeSpan.FromMinutes(15));
            }
            return groups;
        }
        #endregion
    }
}
