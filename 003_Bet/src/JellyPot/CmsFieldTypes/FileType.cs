/*
 * Describes a CMS field holding a single file, configured by a File element. The stored value is a
 * file ID as text, returned unchanged by Format and RealValue; sorting is off and all values
 * compare equal. Through ICompoundedType the field passes a variable and a field to
 * FileInternalFieldType, which returns the compounded variable. The pathInfo read from the element
 * tells whether the field sits on a secure path.
 */
namespace Bet.JellyPot.CmsFieldTypes {
	using System;
	using System.Xml;
	using GalviRen;
	using Bet.JellyPot.CmsFieldTypes.FileInternal;
	
	
	[Serializable]
	public class FileType : CmsFieldType, ICompoundedType {
		protected LangDepend _langDepend;
		protected FileType() {}
		
		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.File; } }
		
		public override bool isSortable { get { return false; } }
		
		public override LangDepend langDepend { get { return _langDepend; } }
		
		internal static FileType Get(CmsVarType t, XmlNode n)
		{
			return new FileType(t, n);
		}
		
		public PathInfo pathInfo { get; protected set; }
		
		public bool isOnSecurePath {
			get {
				return pathInfo.isOnSecurePath;
			}
		}
		
		#region ICompoundedType Members
		
		public Variable GetCompoundedVariable(Variable v, IField f)
		{
			return FileInternalFieldType.GetCompoundedVariable(v, this, f);
		}
		
		#endregion
		
		protected FileType(CmsVarType t, XmlNode n)
		{
			if (n.NodeType != XmlNodeType.Element || n.Name != "File")
				throw new Exception();
			_varType = t; _fieldName = n.Attributes["name"].Value;
			_langDepend = LangUtils.ParseForField(XmlUtils.Attribute(n, "langDepend"));
			// The cast to XmlElement rests on the NodeType check above.
			pathInfo = PathInfo.GetForFile((XmlElement)n);
		}
		
		public override string Format(Language lang, string value, string formatName)
		{
			return value;
		}
		
		/// <summary>
		/// Null and 0 both encode to an empty string, so 0 is never written as an ID; 42 encodes to
		/// "42".
		/// </summary>
		public static string Encode(int? fileID)
		{
			if (fileID == null || fileID == 0) return "";
			return fileID.ToString();
		}
		
		public override object RealValue(string value)
		{
			return value;
		}
		
		public override int CompareWith(string valueA, string valueB) {return 0;}
	}
}
