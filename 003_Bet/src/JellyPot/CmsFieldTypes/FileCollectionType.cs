/*
 * Describes a CMS field that holds a collection of files, configured by a FileCollection or
 * FileGallery element. Each item is described by a variable type built on demand from an item
 * field and a sorter field, and items are ordered by that sorter. When the field has no owning
 * variable type, its title and description come from the site configuration. The field value
 * passes through unchanged, and CompareWith returns 0 for every pair.
 */
namespace Bet.JellyPot.CmsFieldTypes {
	using System;
	using System.Xml;
	using GalviRen;
	
	
	[Serializable]
	public class FileCollectionType : CmsFieldType, ICmsCollectionType {
		public const string internalFieldName = "item";
		internal const string oldFieldName = "file";
		
		protected LangDepend _langDepend;
		
		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.FileCollection; } }
		
		public override bool isSortable { get { return false; } }
		
		public override LangDepend langDepend { get { return _langDepend; } }
		
		/// <summary>
		/// Builds a new CmsVarType on each read, named after this field plus InnerVarTypeName,
		/// holding one file item field and one sorter field.
		/// </summary>
		public CmsVarType itemType {
			get {
				return new CmsVarType(fieldName + InnerVarTypeName, false,
					new CmsFieldType[] { FileColItemType.Get(this), SorterType.Get(this) });
			}
		}
		
		/// <summary>
		/// Items are ordered by the sorter field of the item type.
		/// </summary>
		public Order defaultOrder { get { return new Order((Order)sorterFieldName); } }
		
		public DefaultOrderType defaultOrderType { get { return DefaultOrderType.Field; } }
		
		public string itemFormat { get { return ""; } }
		
		public bool withFilter { get { return false; } }
		
		/// <summary>
		/// Delegates to pathInfo, which the constructor reads from the configuration element.
		/// </summary>
		public bool isOnSecurePath { get { return pathInfo.isOnSecurePath; } }
		
		public PathInfo pathInfo { get; protected set; }
		
		public bool isRootCollection { get { return false; } }
		
		public string categoryField { get { return ""; } }
		
		#region Title and Desc
		
		/// <summary>
		/// Without an owning variable type, the title is looked up in the site configuration by
		/// this field's name, first under FileCollection and then under FileGallery. The field name
		/// itself is the last fallback.
		/// </summary>
		public override string Title {
			get {
				string t = "";
				if (_varType == null) {
					t = SiteConfig.Current.GetNodeValue(
						"/Vars//FileCollection[@name=\"{0}\"]/@title", _fieldName);
					if (t == "") t = SiteConfig.Current.GetNodeValue(
						"/Vars//FileGallery[@name=\"{0}\"]/@title", _fieldName);
				}else
					t = base.Title;
				if (t == "")t = _fieldName;
				return t;
			}
		}
		
		/// <summary>
		/// Same lookup order as Title, but an empty string is returned when nothing is found.
		/// </summary>
		public override string Desc {
			get {
				string t = "";
				if (_varType == null)
				{
					t = SiteConfig.Current.GetNodeValue(
						"/Vars//FileCollection[@name=\"{0}\"]/@desc", _fieldName);
					if (t == "") t = SiteConfig.Current.GetNodeValue(
						"/Vars//FileGallery[@name=\"{0}\"]/@desc", _fieldName);
				}else
					t = base.Desc;
				return t;
			}
		}
		
		#endregion
		public override bool IsExportAllowed {
			get {
				// Export permission is decided per collection by ExiOptions, using the owning type
				// and this field's name.
				ExiOptions opts = ExiOptions.GetForCollection(_varType, _fieldName);
				return opts.IsExportAllowed;
			}
		}
		internal static FileCollectionType Get(CmsVarType t, XmlNode n)
		{
			return new FileCollectionType(t, n);
		}
		
		protected FileCollectionType(CmsVarType t, XmlNode n)
		{
			// Both element names are accepted, so galleries and collections share this type.
			if (n.NodeType != XmlNodeType.Element || (n.Name != "FileCollection" && n.Name != "FileGallery"))
				throw new Exception();
			_varType = t; _fieldName = n.Attributes["name"].Value;
			// Uses the collection variant of the langDepend parser rather than the plain field
			// one.
			_langDepend = LangUtils.ParseForFieldCollection(XmlUtils.Attribute(n, "langDepend"));
			pathInfo = PathInfo.GetForFile((XmlElement)n);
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
