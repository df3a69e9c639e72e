/*
 * Models six fixed system groups and matches group-name strings against them. Names are compared
 * through the title, which is the same lowercase text as the name, and the string-to-group ==
 * operator passes Case.Insenzitive. MeetRight turns a group name into a check on a UserInfo, using
 * either its anonymity or one rights flag. IsSysGroupName only tests whether a name is one of the
 * six, and the caller chooses the case mode. Two instances are equal when they wrap the same enum
 * value, and hash codes follow that value.
 */
using GalviRen;

namespace Bet.JellyPot
{
    /// <summary>
    /// Systemove uzivatelske skupiny
    /// </summary>
    public class SysUserGroup
    {
        protected SysUserGroupInner _group;
        /// <summary>
        /// Maps each enum value to the lowercase text that rule strings use. The null branch is
        /// reached only by a value outside the six listed cases.
        /// </summary>
        public string name
        {
            get
            {
                if (_group == SysUserGroupInner.Anybody)
                {
                    return "anybody";
                }
                else if (_group == SysUserGroupInner.User)
                {
                    return "user";
                }
                else if (_group == SysUserGroupInner.Editor)
                {
                    return "editor";
                }
                else if (_group == SysUserGroupInner.Admin)
                {
                    return "admin";
                }
                else if (_group == SysUserGroupInner.SysAdmin)
                {
                    return "sysAdmin";
                }
                else if (_group == SysUserGroupInner.Nobody)
                {
                    return "nobody";
                }
                else
                {
                    return null;
                }
            }
        }
        public string title
        {
            get
            {
                return name;
            }
        }
        public string desc
        {
            get
            {
                return "";
            }
        }

        public static SysUserGroup Anybody
        {
            get
            {
                return new SysUserGroup(SysUserGroupInner.Anybody);
            }
        }
        public static SysUserGroup User
        {
            get
            {
                return new SysUserGroup(SysUserGroupInner.User);
            }
        }
        public static SysUserGroup Editor
        {
            get
            {
                return new SysUserGroup(SysUserGroupInner.Editor);
            }
        }
        public static SysUserGroup Admin
        {
            get
            {
                return new SysUserGroup(SysUserGroupInner.Admin);
            }
        }
        public static SysUserGroup SysAdmin
        {
            get
            {
                return new SysUserGroup(SysUserGroupInner.SysAdmin);
            }
        }
        public static SysUserGroup Nobody
        {
            get
            {
                return new SysUserGroup(SysUserGroupInner.Nobody);
            }
        }

        /// <summary>
        /// Protected, so instances come from the static properties, and each of those returns a
        /// fresh object. Compare them with == or Equals, because reference equality is always false
        /// between two reads.
        /// </summary>
        protected SysUserGroup(SysUserGroupInner g)
        {
            _group = g;
        }

        /// <summary>
        /// Each role checks only its own flag, so a user with only the admin flag does not meet
        /// "editor". "user" accepts anyone who is not anonymous, including a UserInfo made with
        /// asNonAnonymous. "nobody" and any unknown name fall through and return false.
        /// </summary>
        internal static bool MeetRight(UserInfo uInfo, string groupName)
        {
            bool accept = false;
            if (groupName == Anybody)
            {
                accept = true;
            }
            else if (groupName == User)
            {
                accept = !uInfo.isAnonymous;
            }
            else if (groupName == Editor)
            {
                accept = uInfo.rights.isEditor;
            }
            else if (groupName == Admin)
            {
                accept = uInfo.rights.isAdmin;
            }
            else if (groupName == SysAdmin)
            {
                accept = uInfo.rights.isSysAdmin;
            }
            return accept;
        }

        /// <summary>
        /// Returns true for any of the six titles, including "nobody", which MeetRight never
        /// accepts. The case mode is passed unchanged to Strings.Compare for every candidate.
        /// </summary>
        internal static bool IsSysGroupName(string groupName, Case c)
        {
            bool result = false;
            if (Compare(groupName, Anybody, c))
            {
                result = true;
            }
            else if (Compare(groupName, User, c))
            {
                result = true;
            }
            else if (Compare(groupName, Editor, c))
            {
                result = true;
            }
            else if (Compare(groupName, Admin, c))
            {
                result = true;
            }
            else if (Compare(groupName, SysAdmin, c))
            {
                result = true;
            }
            else if (Compare(groupName, Nobody, c))
            {
                result = true;
            }
            return result;
        }

        protected static bool Compare(string groupName, SysUserGroup group, Case c)
        {
            return Strings.Compare(groupName, group.title, c);
        }
        /// <summary>
        /// Lets rule strings be compared directly with a group, as MeetRight does. This comparison
        /// always uses Case.Insenzitive, whatever the caller needs.
        /// </summary>
        public static bool operator ==(string s, SysUserGroup g)
        {
            return Strings.Compare(s, g.title, Case.Insenzitive);
        }
        public static bool operator !=(string s, SysUserGroup g)
        {
            return !(s == g);
        }
        public static bool operator ==(SysUserGroup g1, SysUserGroup g2)
        {
            return g1._group == g2._group;
        }
        public static bool operator !=(SysUserGroup g1, SysUserGroup g2)
        {
            return !(g1 == g2);
        }
        /// <summary>
        /// Only another SysUserGroup can be equal here; a string is never Equals to a group, even
        /// though == accepts it.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SysUserGroup && ((SysUserGroup)obj) == this;
        }
        public override int GetHashCode()
        {
            return _group.GetHashCode();
        }
        protected enum SysUserGroupInner
        {
            Anybody, User, Editor, Admin, SysAdmin, Nobody
        }
    }
}
