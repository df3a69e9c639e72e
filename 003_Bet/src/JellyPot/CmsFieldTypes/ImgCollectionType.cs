/*
 * Describes a CMS field holding a collection of images, configured by an ImgCollection element.
 * Each item is described by a variable type built from an image item field and a sorter field, and
 * the sorter gives the default order. The element also supplies the useAlt flag and image size
 * definitions, read once into _sizes. These answer which size names exist and whether each size
 * sits on a secure path. Values pass through unchanged and are not ordered.
 */
namespace Bet.JellyPot.CmsFieldTypes {
	using System;
	using System.Xml;
	using GalviRen;
	
	
	[Serializable]
	public class ImgCollectionType : CmsFieldType, ICmsCollectionType {
		public const string internalFieldName = "item";
		internal const string oldFieldName = "img";
		
		protected LangDepend _langDepend;

		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.ImgCollection; } }
		
		public override bool isSortable { get { return false; } }
		
		public override LangDepend langDepend { get { return _langDepend; } }
		
		public bool useAlt { get; protected set; }
		
		/// <summary>
		/// Builds a new CmsVarType on every read, pairing an image item field with a sorter field.
		/// </summary>
		public CmsVarType itemType {
			get {
				return new CmsVarType(fieldName + InnerVarTypeName, false,
					new CmsFieldType[] { ImgColItemType.Get(this), SorterType.Get(this) });
			}
		}
		
		/// <summary>
		/// A simple order on the sorter field; the order type below is Custom, while the file
		/// collection uses Field.
		/// </summary>
		public Order defaultOrder { get { return Order.GetSimple(sorterFieldName); } }
		
		public DefaultOrderType defaultOrderType { get { return DefaultOrderType.Custom; } }
		
		public string itemFormat { get { return ""; } }
		
		public bool withFilter { get { return false; } }
		
		#region Sizes
		
		/// <summary>
		/// Size definitions read by the constructor from the element and the owning type;
		/// sizeNames, IsSizeExists and IsOnSecurePath all read from it.
		/// </summary>
		internal ImgSizeInfo.ImgSizesLiteInfo _sizes { get; private set; }
		public string[] sizeNames { get { return _sizes.sizeNames; } }
		
		public bool IsSizeExists(string sizeName) { return _sizes.isSizeDefined(sizeName); }
		
		public bool IsOnSecurePath(string sizeName)
		{
			return _sizes.isOnSecurePath(sizeName);
		}
		
		#endregion
		
		public bool isRootCollection { get { return false; } }

		public string categoryField { get { return ""; } }
		
		public override bool IsExportAllowed {
			get {
				ExiOptions opts = ExiOptions.GetForCollection(_varType, _fieldName);
				return opts.IsExportAllowed;
			}
		}
		
		internal static ImgCollectionType Get(CmsVarType t, XmlNode n)
		{
			return new ImgCollectionType(t, n);
		}
		
		protected ImgCollectionType(CmsVarType t, XmlNode n)
		{
			if (n.NodeType != XmlNodeType.Element || n.Name != "ImgCollection")
				throw new Exception();
			_varType = t; _fieldName = n.Attributes["name"].Value;
			useAlt = Conv.ToBool(XmlUtils.Attribute(n, "useAlt"));
			_sizes = ImgSizeInfo.ImgSizesLiteInfo.ReadSizes(t, (XmlElement)n);
			// Uses the collection variant of the langDepend parser, as the file collection does.
			_langDepend = LangUtils.ParseForFieldCollection(XmlUtils.Attribute(n, "langDepend"));
		}
		
		public override string Format(Language lang, string value, string formatName)
		{
			return value;
		}
		
		public override object RealValue(string value)
		{
			return value;
		}
		
		/// <summary>
		/// Collection values are not ordered; every pair compares equal.
		/// </summary>
		public override int CompareWith(string valueA, string valueB) {return 0;}
	}
}
