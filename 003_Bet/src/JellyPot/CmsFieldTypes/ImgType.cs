/*
 * Describes a CMS field holding one image, configured by an Img element. The element supplies the
 * language dependence, the useAlt flag and the image size definitions, which answer by size name
 * whether a size exists and whether it sits on a secure path. Values are image IDs as text,
 * returned unchanged by Format and RealValue, and CompareWith gives 0 for every pair.
 * GetCompoundedVariable passes the variable, this type and the field to ImgInternalFieldType.
 */
namespace Bet.JellyPot.CmsFieldTypes {
	using System;
	using System.Xml;
	using GalviRen;
	using Bet.JellyPot.CmsFieldTypes.ImgInternal;
	
	
	[Serializable]
	public class ImgType : CmsFieldType, IImgType, ICompoundedType {
		protected LangDepend _langDepend;
		protected ImgType() {}

		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.Img; } }
		
		public override bool isSortable { get { return false; } }
		
		public override LangDepend langDepend { get { return _langDepend; } }
		
		public bool useAlt { get; protected set; }
		
		#region Sizes
		
		/// <summary>
		/// Set by the constructor that takes the element; sizeNames, IsSizeExists and
		/// IsOnSecurePath all read it.
		/// </summary>
		public ImgSizeInfo.ImgSizesLiteInfo sizes { get; protected set; }

		public string[] sizeNames { get { return sizes.sizeNames; } }
		
		public bool IsSizeExists(string sizeName) { return sizes.isSizeDefined(sizeName); }

		public bool IsOnSecurePath(string sizeName)
		{
			return sizes.isOnSecurePath(sizeName);
        }
		
		#endregion
		
		public Variable GetCompoundedVariable(Variable v, IField f)
		{
			return ImgInternalFieldType.GetCompoundedVariable(v, this, f);
		}
		
		protected ImgType(CmsVarType t, XmlNode n)
		{
			if (n.NodeType != XmlNodeType.Element || n.Name != "Img")
				throw new Exception();
			_varType = t; _fieldName = n.Attributes["name"].Value;
			_langDepend = LangUtils.ParseForField(XmlUtils.Attribute(n, "langDepend"));
			useAlt = Conv.ToBool(XmlUtils.Attribute(n, "useAlt"));
			// Sizes are read with both the owning type and the element.
			sizes = ImgSizeInfo.ImgSizesLiteInfo.ReadSizes(t, (XmlElement)n);
		}
		
		internal static ImgType Get(CmsVarType t, XmlNode n)
		{
			return new ImgType(t, n);
        }
		
		public override string Format(Language lang, string value, string formatName)
		{
			return value;
		}
		
		/// <summary>
		/// Null and 0 both give an empty string; any other ID is written as its decimal text.
		/// </summary>
		public static string Encode(int? imgID)
		{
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
