/*
 * Describes a simple image CMS field configured by a SimpleImg element, with flags for alternative
 * text and clickability and path information from the element. Unlike the image field it has no
 * configured sizes. Through IImgType it lists no size names, recognises only the name "default" in
 * any letter case, and gives the same secure-path answer for any size, taken from pathInfo. Values
 * are image IDs as text, passed through unchanged and not ordered. The compounded variable comes
 * from ImgInternalFieldType.
 */
namespace Bet.JellyPot.CmsFieldTypes {
	using System;
	using System.Xml;
	using GalviRen;
	using Bet.JellyPot.CmsFieldTypes.ImgInternal;
	
	[Serializable]
	public class SimpleImgType : CmsFieldType, IImgType, ICompoundedType {
		
		protected LangDepend _langDepend;
		protected bool _useAlt;
		protected bool _clickable;

		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.SimpleImg; } }
		
		public override bool isSortable { get { return false; } }
		
		public override LangDepend langDepend { get { return _langDepend; } }
		
		public bool useAlt { get { return _useAlt; } }
		
		public bool isClickable { get { return _clickable; } }
		
		#region IImgType Members

		/// <summary>
		/// An empty array, since this field has no size list.
		/// </summary>
		string[] IImgType.sizeNames {get { return new string[0]; }}

		bool IImgType.IsSizeExists(string sizeName)
		{
			return Strings.Compare(sizeName, "default", Case.Insenzitive);
		}

		/// <summary>
		/// The size name is ignored; the answer depends only on this field's path.
		/// </summary>
		bool IImgType.IsOnSecurePath(string sizeName)
		{
			return isOnSecurePath;
		}
		
		public bool isOnSecurePath
		{
			get
			{
				return pathInfo.isOnSecurePath;
			}
		}
		
		public PathInfo pathInfo { get; protected set; }

		public Variable GetCompoundedVariable(Variable v, IField f)
		{
			return ImgInternalFieldType.GetCompoundedVariable(v, this, f);
		}
		
		#endregion		

		internal static SimpleImgType Get(CmsVarType t, XmlNode n)
		{
			return new SimpleImgType(t, n);
		}
		
		protected SimpleImgType(CmsVarType t, XmlNode n)
		{
			if (n.NodeType != XmlNodeType.Element || n.Name != "SimpleImg")
				throw new Exception();
			_varType = t; _fieldName = n.Attributes["name"].Value;
			_langDepend = LangUtils.ParseForField(XmlUtils.Attribute(n, "langDepend"));
			_useAlt = Conv.ToBool(XmlUtils.Attribute(n, "useAlt"));
			_clickable = Conv.ToBool(XmlUtils.Attribute(n, "clickable"));
			// Uses the image variant of PathInfo, while the file fields use the file variant.
			pathInfo = PathInfo.GetForImg((XmlElement)n);
		}
		
		public override string Format(Language lang, string value, string formatName)
		{
			return value;
		}
		
		public static string Encode(int? imgID)
		{
			// Null and 0 both give an empty string; any other ID is written as its decimal text.
			if (imgID == null || imgID == 0) return "";
			return imgID.ToString();
		}
		
		public override object RealValue(string value)
		{
			return value;
		}
		
		public override int CompareWith(string valueA, string valueB) {return 0;}
	}
}
