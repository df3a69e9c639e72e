/*
 * Field type whose value is a list of user group names taken from a named group set. It is built
 * from a UserGroups XML element and stores the list as one comma-separated string. Encode joins
 * names with a comma and a space, and Parse splits on commas and trims, so {"a","b"} becomes "a,
 * b" and back again. RealValue returns the parsed array, and a null value parses to an empty
 * array.
 */
namespace Bet.JellyPot.CmsFieldTypes
{
    using System;
    using System.Xml;

    using GalviRen;

    [Serializable]
    public class UserGroupsType : CmsFieldType
    {
        protected string _userGroupSetName;
        protected LangDepend _langDepend;

        #region CmsFieldType Members

        public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.UserGroups; } }

        public override bool isSortable { get { return false; } }

        public override LangDepend langDepend { get { return this._langDepend; } }

        #endregion CmsFieldType Members

        public string setName { get { return this._userGroupSetName; } }

        internal static UserGroupsType Get(CmsVarType t, XmlNode n)
        {
            return new UserGroupsType(t, n);
        }

        protected UserGroupsType(CmsVarType t, XmlNode n)
        {
            // A node that is not a UserGroups element is rejected with a plain Exception before
            // any field is set.
            if (n.NodeType != XmlNodeType.Element
                || n.Name != "UserGroups")
            { throw new Exception(); }
            this._varType = t;
            this._fieldName = n.Attributes["name"].Value;
            // The name and set attributes are read directly; langDepend is read through
            // XmlUtils.Attribute and parsed by LangUtils.ParseForField.
            this._userGroupSetName = n.Attributes["set"].Value;
            this._langDepend = LangUtils.ParseForField(XmlUtils.Attribute(n, "langDepend"));
        }

        public override string Format(Language lang, string value, string formatName)
        {
            return value;
        }

        internal static string Encode(string[] ss)
        {
            return String.Join(", ", ss);
        }
        public override object RealValue(string value)
        {
            return Parse(value);
        }

        public string[] Parse(string value)
        {
            if (value == null)
            { return new string[0]; }
            return Strings.SplitAndTrim(value, ",");
        }

        public override int CompareWith(string valueA, string valueB)
        {
            return 0;
        }
    }
}
