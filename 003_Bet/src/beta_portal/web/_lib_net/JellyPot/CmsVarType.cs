/*
 * Builds a content type as an ordered list of field types read from the site configuration XML,
 * with lookup by field name or by position. Get reads a /Types/Type node and maps each known child
 * element to its field type. It then adds a sorter field and caches the finished type.
 * ParseTypePath walks a dotted path down from a /Vars declaration through Collection fields to the
 * item type, checking edit rights at each step. GetAllPosiblePaths searches the other way, upward
 * from a type to every /Vars declaration that reaches it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;

using Glob = Bet.JellyPot.Glob;
using GalviRen;
using Bet.JellyPot.CmsFieldTypes;
using Bet.JellyPot.Crates;

namespace Bet.JellyPot
{
	[Serializable]
	public class CmsVarType: IEnumerable, ICol, IVarType
	{ // IVarType deklaruje, ze se jedna o typ pole nebo kolekce - od toho bude pokracovat pak dale.
		/// <summary>
		/// Fields in declaration order; _hTypes maps each field name to its index here, and both
		/// are filled only through Add so they stay in step.
		/// </summary>
		protected List<CmsFieldType> _arrTypes;
		protected Dictionary<string, int> _hTypes;
		public string name { get; protected set; } // identifikator typu, tj. jeho jmeno
		public bool isVirtualType { get; protected set; } // je-li true, pak nepodporuje zadne vlastni pole, ale dedi pole z prototypu

		public CmsFieldType this[string fieldName] {
			get {
				// An unknown name yields EmptyType.Get() instead of throwing; the dictionary uses
				// the default comparer, so the lookup is case-sensitive.
				if (!_hTypes.ContainsKey(fieldName))
					return EmptyType.Get();
				int idx = _hTypes[fieldName];
				return _arrTypes[idx];
			}
		}
		public CmsFieldType this[int idx] 
		{ 
			// Unlike the name indexer, an index out of range throws.
			get { return _arrTypes[idx]; }
		}
		object ICol.this[int idx] {
			get { return this[idx]; }
		}
		
		internal bool containsCollection
		{
			get{ 
				// Stops at the first field whose isCollectionCoreType is true.
				foreach(CmsFieldType it in this)
					if(it.isCollectionCoreType)
						return true;
				return false;
			}
		}
		internal string urlSlug { get; private set; }
		public string Title
		{
			get { 
				string title = SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/@title", name); 
				// An empty title attribute falls back to the type name.
				if(title=="")
					title = name;
				return title; 
			}
		}
		public string Desc {
			get { return SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/@desc", name); }
		}
		public string customControl {
			get { return SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/@control", name); }
		}
		
		public int Count { get { return _arrTypes.Count; }} 

		public IEnumerator GetEnumerator() {
			return _arrTypes.GetEnumerator();
		}
		protected void Add(CmsFieldType type) {
			_arrTypes.Add(type);
			// With a duplicate field name the list keeps both entries, but the name now maps to
			// the later one.
			_hTypes[type.fieldName] = _arrTypes.Count-1;
		}

		protected CmsVarType(string name) {
			this.name = name;
			this.isVirtualType = false;
			_arrTypes = new List<CmsFieldType>();
			_hTypes = new Dictionary<string, int>();
		}
		internal CmsVarType(string name, bool isVirtualType, params CmsFieldType[] fields)
			: this(name)
		{
			// Builds a type from the given fields without reading the configuration or the cache.
			this.isVirtualType = isVirtualType;
			foreach(CmsFieldType it in fields)
				Add(it);
		}

		internal static CmsVarType Get(string typeName) {
			// The cache is checked first, and the XML is read only on a miss.
			CmsVarType res = SiteConfigCacheObject.GetType(typeName);
			if(res!=null)
				return res;
			XmlNode x = SiteConfig.Current.GetNode("/Types/Type[@name=\"{0}\"]", typeName);
			// A type not declared in /Types gives null.
			if(x==null)
				return null;
			res = new CmsVarType(typeName);
			res.urlSlug = XmlUtils.AttributeNull(x, "urlSlug");
			// Non-element nodes and unrecognised element names are skipped; each field type
			// receives the owning type, and FileGallery is built as FileCollectionType.
			foreach(XmlNode y in x.ChildNodes) {
				if(y.NodeType==XmlNodeType.Element && y.Name=="Collection") { res.Add(CollectionType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="SimpleText") { res.Add(SimpleTextType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="Text") { res.Add(TextType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="TinyText") { res.Add(TinyTextType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="SimpleTable") { res.Add(SimpleTableType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="Int") { res.Add(IntType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="Decimal") { res.Add(DecimalType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="Bool") { res.Add(BoolType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="Date") { res.Add(DateType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="DateTime") { res.Add(DateTimeType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="Reference") { res.Add(ReferenceType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="ReferenceCollection") { res.Add(ReferenceCollectionType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="ImgCollection") { res.Add(ImgCollectionType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="FileCollection")	{ res.Add(FileCollectionType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="FileGallery") { res.Add(FileCollectionType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="File") { res.Add(FileType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="Img") { res.Add(ImgType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="SimpleImg") { res.Add(SimpleImgType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="Const") { res.Add(ConstType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="UserGroups") { res.Add(UserGroupsType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="CustomField") { res.Add(CustomType.Get(res, y)); continue; }
				if(y.NodeType==XmlNodeType.Element && y.Name=="SystemField") { res.Add(SystemFieldType.Get(res, y)); continue; }
			}
			// The sorter field is always added last, after all configured fields.
			res.Add(SorterType.Get(res));
			// The type is cached only after all its fields are added, so later calls return this
			// finished instance.
			SiteConfigCacheObject.SaveType(res.name, res);
			return res;
		}


		internal enum ParseOptions
		{
			IncludeEditRights
		}
		internal static string ParseTypePath(string typePath, ParseOptions opt)
		{
			// Each segment after the first must be a Collection of the previous item type. Only
			// the last segment may instead be an ImgCollection or FileCollection. In that case the
			// loop breaks and the declaring type is returned. Example: a Var "G" of type A, A has
			// Collection "Items" with itemType B, and B has ImgCollection "Pics". Then
			// "G.Items.Pics" returns "B". An empty path, a missing segment or missing edit rights
			// all give null.
			VarPath path = VarPath.ParseVariableName(typePath);
			string prevTypeName = null;
			if(path.Count==0)
				return null;
			
			XmlElement x = (XmlElement)SiteConfig.Current.GetNode("/Vars//FileCollection[@name=\"{0}\"]", path[0].fieldName);
			// A top-level FileCollection or FileGallery returns "" rather than null, so callers
			// can tell it apart from failure.
			if(x!=null) // FileCollection nebo FileGallery typu CmsFile
				return "";
			x = (XmlElement)SiteConfig.Current.GetNode("/Vars//FileGallery[@name=\"{0}\"]", path[0].fieldName);
			if(x!=null)
				return "";
			x = (XmlElement)SiteConfig.Current.GetNode("/Vars//Collection[@name=\"{0}\"]", path[0].fieldName);
			if(x!=null)
				prevTypeName = x.Attributes["itemType"].Value;
			// Only reached when no top-level Collection of that name exists, so a Collection takes
			// precedence over a Var or a Spammer.
			if(x==null)
			{
				x = (XmlElement)SiteConfig.Current.GetNode("/Vars//Var[@name=\"{0}\"]", path[0].fieldName);
				if(x!=null)
					prevTypeName = x.Attributes["type"].Value;
			}
			if(x==null) // Neni ani kolekce ani var
			{
				x = (XmlElement)SiteConfig.Current.GetNode("/Vars//Spammer[@name=\"{0}\"]", path[0].fieldName);
				if(x!=null)
					prevTypeName = x.Attributes["itemType"].Value;
			}
			if(x==null)
				return null;
			if(!Glob.User.HaveEditRights(x))
				return null;
			
			// x by mel obsahovat prislusnou node, zbyva rozklicovat typy
			for(int i=1; i<path.Count; i++)
			{
				x = (XmlElement)SiteConfig.Current.GetNode("/Types/Type[@name=\"{0}\"]/Collection[@name=\"{1}\"]",
				                                           prevTypeName, path[i].fieldName );
				// The fallback lookups apply only to the last segment; a missing inner segment
				// returns null at the check below.
				if(x == null && i == path.Count-1) // Posledni pole
				{
					if(x == null )
						x = (XmlElement)SiteConfig.Current.GetNode("/Types/Type[@name=\"{0}\"]/ImgCollection[@name=\"{1}\"]",
						                                           prevTypeName, path[i].fieldName );
					if(x == null)
						x = (XmlElement)SiteConfig.Current.GetNode("/Types/Type[@name=\"{0}\"]/FileCollection[@name=\"{1}\"]",
						                                           prevTypeName, path[i].fieldName );
					if(x!=null)
						break;
				}
				if(x==null)
					return null;
				if(!Glob.User.HaveEditRights(x))
					return null;
				// The matched Collection's itemType becomes the type that the next segment is
				// resolved in.
				prevTypeName = x.Attributes["itemType"].Value;
			}
			return prevTypeName;
		}

		/* Nalezne vsechny mozne cesty ke schranke jak pomoci parentu (Collection) tak pomoci Globalni promene (Var).
		 * Kdyz typeName = "CmsFile" vrati "ImageGalery.Files", "Test.Files"... */
		protected class TypeData {
			/// <summary>
			/// The name "root" marks a path that has reached a /Vars declaration; typePath is the
			/// suffix built so far.
			/// </summary>
			public string typeName { get; private set; }
			public string typePath { get; private set; }
			internal TypeData(string typeName, string typePath) {
				this.typeName = typeName;
				this.typePath = typePath;
			}
		}
		[HasTest("T1")]
		public static string[] GetAllPosiblePaths(string typeName) 
		{
			List<string> paths = new List<string>();
			Stack<TypeData> typeNames = new Stack<TypeData>();
			typeNames.Push(new TypeData(typeName, ""));
			// Depth-first search with an explicit stack. Each pushed entry carries its own copy of
			// the types visited on its branch, which cuts cycles per branch. A type can still be
			// visited again through another branch.
			Stack<HashSet<string>> chains = new Stack<HashSet<string>>();
			chains.Push(new HashSet<string>());
			while(typeNames.Count > 0)
			{
				TypeData x = typeNames.Pop();
				HashSet<string> chain = chains.Pop();
				// The initial suffix is empty, so a finished path ends with "." and that trailing
				// dot is removed here.
				if(x.typeName.Equals("root"))
					paths.Add(x.typePath.RemoveSuffix(".", Case.Insenzitive));
				else if(chain.Add(x.typeName))
					foreach(TypeData y in GetParentTypes(x))
					{
						typeNames.Push(y);
						chains.Push(new HashSet<string>(chain));
					}
			}
			return paths.ToArray();
		}
		private static TypeData[] GetParentTypes(TypeData tuple)
		{
			List<TypeData> result = new List<TypeData>();
			// Top-level Collections and Vars finish a path ("name(0)." or "name." prefixed). A
			// Collection inside a type continues the search from the declaring type.
			foreach(XmlNode x in SiteConfig.Current.GetNodes("/Vars//Collection[@itemType=\"{0}\"]", tuple.typeName))
				if(x.NodeType==XmlNodeType.Element)
					result.Add(new TypeData("root", string.Format("{0}(0).{1}", x.Attribute("name"), tuple.typePath)));
			foreach(XmlNode x in SiteConfig.Current.GetNodes("/Vars//Var[@type=\"{0}\"]", tuple.typeName))
				if(x.NodeType==XmlNodeType.Element)
					result.Add(new TypeData("root", string.Format("{0}.{1}", x.Attribute("name"), tuple.typePath)));
			XmlNodeList nodes = SiteConfig.Current.GetNodes("/Types/Type/Collection[@itemType=\"{0}\"]", tuple.typeName);
			foreach(XmlNode x in nodes)
				if(x.NodeType==XmlNodeType.Element)
				{
					string typeName = x.ParentNode.Attribute("name"); // Nazev typu, kterym se schranka deklaruje
					string typePath = string.Format("{0}(0).{1}", x.Attribute("name"), tuple.typePath);
					result.Add(new TypeData(typeName, typePath));
				}
			return result.ToArray();
		}
	}


	public class Custom 
	{
		/// <summary>
		/// Raw title attribute; the title property falls back to the name when it is empty.
		/// </summary>
		protected string _title;

		public string control { get; protected set;}
		public string name { get; protected set;}
		public string title { get {
				if(_title!="") 
					return _title;
				return name; // default je jmeno
			}}
		public string allowEditFor { get; protected set;}
		public string denyEditFor { get; protected set;}

		public Custom(XmlElement x) 
		{
			// Only elements named Custom are accepted; anything else throws.
			if(x.Name != "Custom")
				throw new Exception();
			name = x.Attributes["name"].Value;
			_title = x.Attribute("title");
			control = x.Attributes["control"].Value;
			// Walks from the element up through enclosing Custom elements. The first non-null
			// allowEditFor or denyEditFor found is kept, so the nearest setting overrides outer
			// ones.
			for(XmlElement y = x; y.Name == "Custom"; y = (XmlElement)y.ParentNode)
			{
				if(allowEditFor == null)
					allowEditFor  = XmlUtils.AttributeNull(y, "allowEditFor");
				if(denyEditFor == null)
					denyEditFor  = XmlUtils.AttributeNull(y, "denyEditFor");
			}
		}

		public static Custom GetDefinition(string name)
		{
			// Matches names case-insensitively and returns the first match in document order, or
			// null if none matches.
			foreach(XmlElement x in SiteConfig.Current.GetNodes("/Vars//Custom"))
				if(name.Compare(x.Attributes["name"].Value, Case.Insenzitive))
					return new Custom(x);
			return null;
		}
		
	}
}
