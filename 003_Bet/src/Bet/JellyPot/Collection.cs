/*
 * Loads collections of variables from the XML variable document returned by VarDbUtils.GetVarXDoc.
 * A collection can be loaded flat, restricted by a reference field, chosen by id, or built as a
 * tree that starts below a given parent id. Each collection holds an ordered list of item ids
 * (_itemsIDs) and a map from id to Variable (_values). Sorting, paging, expanding and security
 * filtering mostly build new views through the copy constructor, which get their own id list but
 * share the source's _values and tree data. Tree views recompute isLasts through
 * CalculateTreeFields after their order or membership changes. Unrestricted flat loads and full
 * trees are cached through DataCacheManager.
 */
using System;
using GalviRen;
using System.Xml;
using System.Collections.Generic;
using Bet.JellyPot.Crates;
using System.Linq;
using Bet.JellyPot.CmsFieldTypes;
using System.Collections;

namespace Bet.JellyPot {
	[Serializable]
	public class Collection: IEnumerable, ICol, IVarCollection, IPageableCol {

		protected VarPath _path;
		protected ICmsCollectionType _colType;
		/// <summary>
		/// Set only by GetEmpty; while true, Add still writes to the store but leaves the in-memory
		/// id list and map unchanged.
		/// </summary>
		protected bool _isEmptyCol;

		/// <summary>
		/// Membership and order of this view; every index used by GetByIndex, IdxToId and the range
		/// methods is a position in this list.
		/// </summary>
		protected List<int> _itemsIDs;
		/// <summary>
		/// Can hold more entries than _itemsIDs, because derived views share this map and Delete
		/// removes only the id.
		/// </summary>
		protected Dictionary<int, Variable> _values;

		/// <summary>
		/// Deepest tree level index reached, so a tree with a single level gives 0; it sizes the
		/// working list in CalculateTreeFields.
		/// </summary>
		protected int _maxTreeLevel;
		/// <summary>
		/// Null for flat collections; only the tree loader, the tree range/expand/subset methods
		/// and ApplySecurityTree fill or pass it on.
		/// </summary>
		protected Dictionary<int, TreeInfo> _treeInfos;

		protected Dictionary<int, int> _ranks;
		#region GetFromDb
		/// <summary>
		/// Wraps the single reference id into an array for the general overload.
		/// </summary>
		internal static Collection GetFromDb(ICmsCollectionType colType, VarPath vPath, Language lang, string refField, int refValue) {
			return GetFromDb(colType, vPath, lang, refField, new int[] { refValue });
		}
		/// <summary>
		/// The cache is read and written only when refField is null, because a restricted result
		/// depends on refValues; an empty refField does no filtering but still skips the cache.
		/// </summary>
		internal static Collection GetFromDb(ICmsCollectionType colType, VarPath vPath, Language lang, string refField, int[] refValues) {
			Collection col = null;

			//Nacitani pres restrikci nelze kesovat
			if (refField == null) {
				col = DataCacheManager.GetCollection(lang, vPath.fullFieldName);
				if (col != null) return col;
			}

			col = new Collection(colType, vPath);
			XmlDocument varXDoc = VarDbUtils.GetVarXDoc();

			XmlNodeList nl;
			// Language-independent types, or a call with Language.Empty, read every item;
			// LangDepend.Items keeps only items whose lang attribute equals lang.name; any other
			// dependency throws.
			if (colType.langDepend == LangDepend.Empty || lang == Language.Empty) {
				nl = varXDoc.DocumentElement.SelectNodes(String.Format("/JellyPotData/Variables//Collection[@name=\"{0}\"]/Items/Variable", col._path.fullFieldName));
			} else if (colType.langDepend == LangDepend.Items) {
				nl = varXDoc.DocumentElement.SelectNodes(String.Format("/JellyPotData/Variables//Collection[@name=\"{0}\"]/Items/Variable[@lang=\"{1}\"]", col._path.fullFieldName, lang.name));
			} else {
				throw new WrongImplementationException("Kolekce má definovánu nesmyslnou jazykovou zavislost. Ex 48");
			}

			foreach (XmlElement elm in nl) {
				int itemID = VarIdUtils.DecodeInt(XmlUtils.Attribute(elm, "id"));
				// Items whose id attribute decodes to zero or less are skipped.
				if (itemID > 0) {
					VarPath itemVPath = VarPath.ConvertToVarPath(vPath, itemID);
					TimeCreatedChanged tc = TimeCreatedChanged.Parse(elm);
					Variable var = new Variable(colType.itemType, itemVPath, (Variable.XmlValuesElement)elm, col, itemID, tc);

					// Pri nacitani pres restrikci preskoci promenne ktere neobsahuji zadany odkaz
					if (refField != null && refField != "") {
						bool hasRestrField = false;
						string refValue = var.GetField(refField).Value(lang);
						foreach (int i in refValues) {
							if (refValue.Contains(VarIdUtils.CodeInt(i))) {
								hasRestrField = true;
							}
						}
						if (!hasRestrField) {
							continue;
						}
					}

					// Pridat k promennym v kolekci
					col._itemsIDs.Add(itemID);
					col._values[itemID] = var;
				}
			}

			// Sortovat hodnoty ve vsech jazycich
			col.Sort(lang);

			//Nacitani pres restrikci nelze kesovat
			if (refField == null) {
				DataCacheManager.SaveCollection(lang, col);
			}
			return col;
		}

		/// <summary>
		/// Looks up each requested id in the given order and silently skips ids with no element;
		/// the result has no language filter and is neither sorted nor cached.
		/// </summary>
		internal static Collection GetFromDb(ICmsCollectionType colType, VarPath vPath, int[] ids) {
			XmlDocument varXDoc = VarDbUtils.GetVarXDoc();
			Collection col = new Collection(colType, vPath);

			for (int ii = 0; ii < ids.Length; ii++) {
				int itemID = ids[ii];
				XmlElement elm = (XmlElement)varXDoc.SelectSingleNode(String.Format("/JellyPotData/Variables//Collection[@name=\"{0}\"]/Items/Variable[@id=\"{1}\"]", col._path.fullFieldName, VarIdUtils.CodeInt(ids[ii])));
				if (elm != null) {

					VarPath itemVPath = VarPath.ConvertToVarPath(vPath, itemID);
					TimeCreatedChanged tc = TimeCreatedChanged.Parse(elm);
					Variable var = new Variable(colType.itemType, itemVPath, (Variable.XmlValuesElement)elm, col, itemID, tc);

					// Pridat k promennym v kolekci
					col._itemsIDs.Add(itemID);
					col._values[itemID] = var;
				}
			}

			return col;
		}

		internal static Collection GetTreeFromDb(ICmsCollectionType colType, VarPath vPath, Language lang, int parentID) {
			Collection col = new Collection(colType, vPath);
			col._treeInfos = new Dictionary<int, TreeInfo>();
			col._maxTreeLevel = 0;

			XmlDocument varXDoc = VarDbUtils.GetVarXDoc();

			// Same language selection as the flat loader.
			XmlNodeList nl;
			if (colType.langDepend == LangDepend.Empty || lang == Language.Empty) {
				nl = varXDoc.DocumentElement.SelectNodes(String.Format("/JellyPotData/Variables//Collection[@name=\"{0}\"]/Items/Variable", col._path.fullFieldName));
			} else if (colType.langDepend == LangDepend.Items) {
				nl = varXDoc.DocumentElement.SelectNodes(String.Format("/JellyPotData/Variables//Collection[@name=\"{0}\"]/Items/Variable[@lang=\"{1}\"]", col._path.fullFieldName, lang.name));
			} else {
				throw new WrongImplementationException("Kolekce má definovánu nesmyslnou jazykovou zavislost. Ex 243");
			}

			// Nejprve spojit vsechny vars v kolekci se svymi ancestors detmi pomoci slovniku
			Dictionary<int, Variable> parentDic = new Dictionary<int, Variable>();
			Dictionary<int, List<int>> childDic = new Dictionary<int, List<int>>();
			foreach (XmlElement elm in nl) {
				int itemId = VarIdUtils.DecodeInt(XmlUtils.Attribute(elm, "id"));
				VarPath itemVPath = VarPath.ConvertToVarPath(vPath, itemId);
				TimeCreatedChanged tc = TimeCreatedChanged.Parse(elm);
				Variable var = new Variable(colType.itemType, itemVPath, (Variable.XmlValuesElement)elm, col, itemId, tc);
				parentDic.Add(itemId, var);

				int parentId = VarIdUtils.DecodeInt(XmlUtils.Attribute(elm, "parentId"));
				List<int> lst;
				if (childDic.TryGetValue(parentId, out lst)) {
					lst.Add(itemId);
				} else {
					lst = new List<int>();
					lst.Add(itemId);
					childDic.Add(parentId, lst);
				}
			}

			// Projet stromem a pridavat do kolekce od root k listum
			List<int> lastNodes = new List<int>();
			lastNodes.Add(parentID);
			int level = 0;
			while (lastNodes != null) {
				List<int> newNodes = new List<int>();
				foreach (int lastNode in lastNodes) {
					List<int> childs;
					if (childDic.TryGetValue(lastNode, out childs)) {
						foreach (int child in childs) {
							// ziskat detsky objekt a vytvorit mu treeInfo
							TreeInfo ti = new TreeInfo(lastNode, level);
							if (level == 0) {
								ti.parents = new int[] { child };
							} else {
								int[] parents = new int[level + 1];
								
								Array.Copy(col._treeInfos[lastNode].parents, 0, parents, 0, level);
								parents[level] = child;

								ti.parents = parents;
							}

							// ulozit do kolekce podle indexu
							col._itemsIDs.Add(child);
							if (parentDic.ContainsKey(child)) {
								col._values[child] = parentDic[child];
							} else {
								throw new WrongImplementationException("Pristup na promennou, ktera nebyla nactena z databaze.  Ex 243");
							}

							// ulozit treeInfo do kolekce
							col._treeInfos[child] = ti;

							// ulozit detsko uzel pro dalsi iteraci
							newNodes.Add(child);
							// Ends as the deepest level index reached.
							col._maxTreeLevel = Math.Max(col._maxTreeLevel, ti.level);
						}
					}
				}
				if (newNodes.Count > 0) {
					lastNodes = newNodes;
					level++;
				} else {
					lastNodes = null;
				}
			}

			// Zpocitat parametry pro jednotlive prvky, ktere se pouzivaji pro vykreslovani 
			col.SortByDefault(lang, true);
			col.CalculateTreeFields();

			return col;
		}
		#endregion
		#region GetItems

		#region indexers
		/// <summary>
		/// idx is a position in this view; a position outside it throws from the List indexer.
		/// </summary>
		public Variable GetByIndex(int idx) {
			int id = _itemsIDs[idx];
			Variable var = _values[id];
			return var;
		}

		public Variable this[int idx] {
			get { return GetByIndex(idx); }
		}

		object ICol.this[int idx] {
			get { return this[idx]; }
		}

		/// <summary>
		/// Returns null for unknown ids. Because _values may be shared, ids that were filtered out
		/// of this view can still be found.
		/// </summary>
		public Variable GetById(int id) {
			Variable var = _values.ContainsKey(id) ? _values[id] : null;
			return var;
		}
		#endregion

		#region Conversion of ID and index
		/// <summary>
		/// Vrati pole id vsech prvku kolekce.
		/// </summary>
		public int[] itemsIds {
			// Returns a copy, so changing the array does not reorder the collection.
			get {
				return _itemsIDs.ToArray();
			}
		}

		public string colName {
			get {
				return _path.fullFieldName;
			}
		}

		public string parentName {
			get {
				return _path.parentVariable;
			}
		}

		public virtual bool isRootCollection {
			get {
				return _path.isRoot;
			}
		}

		internal VarPath colPath {
			get {
				return _path;
			}
		}

		/// <summary>
		/// Vrati id pro predany index. Index nemusi nutne odpovidat id. Po tridene nebo filtraci ma kolekci kratsi nez maji id a index se lisi.
		/// </summary>
		public int IdxToId(int idx) {
			if (idx < 0 || idx >= _itemsIDs.Count) return 0;
			return _itemsIDs[idx];
		}
		/// <summary>
		/// Vrati index pro predany id.
		/// </summary>
		public int IdToIdx(int id) {
			// Linear search; returns -1 when the id is not in this view.
			return _itemsIDs.IndexOf(id);
		}
		#endregion
		#endregion
		#region properties
		/// <summary>
		/// Vraci format obsahu jednotlivych promennych prislusnou kolekci
		/// </summary>
		public string itemFormat {
			get { return _colType.itemFormat; }
		}

		/// <summary>
		/// Vraci typ promenne prislusne kolekce
		/// </summary>
		public CmsVarType itemType {
			get { return _colType.itemType; }
		}

		/// <summary>
		/// Vraci typ kolekce (jak je definovano v konfigu)
		/// </summary>
		public ICmsCollectionType colType {
			get { return _colType; }
		}

		/// <summary>
		/// Vraci, zda se jedna o prazdnou kolekci
		/// </summary>
		internal bool isEmptyCol {
			get { return _isEmptyCol; }
		}

		/// <summary>
		/// vraci pocet prvku v kolekci
		/// </summary>
		public int Count {
			get { return _itemsIDs.Count; }
		}
		#endregion
		#region IEnumerable methods

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new ColEnumerator(this);
		}
		#endregion
		#region other methods

		/// <summary>
		/// A flat collection gets a default TreeInfo; in a tree collection, an id missing from the
		/// map throws.
		/// </summary>
		internal TreeInfo treeInfo(int id) {
			if (_treeInfos != null) {
				return _treeInfos[id];
			} else {
				return new TreeInfo();
			}
		}

		/// <summary>
		/// Returns 0 when no rank table is set.
		/// </summary>
		internal int rank(int id) {
			if (_ranks != null) {
				return Conv.ToInt(_ranks[id]);
			}
			return 0;
		}

		public void Reverse() {
			_itemsIDs.Reverse();
		}

		/// <summary>
		/// Moves forward from the item's position and skips items whose language differs from the
		/// starting item's. The skip is turned off when the type is language-independent or the
		/// item's language is Empty. Example: items A(cs), B(en), C(cs); the next after A is C.
		/// Returns 0 when the id is absent or no later match exists.
		/// </summary>
		internal int GetNextVar(int id) {
			int idx = IdToIdx(id);
			if (idx == -1) return 0;

			Variable thisVar = GetById(id);
			Language lang = thisVar.lang;
			if (colType.langDepend == LangDepend.Empty) lang = Language.Empty;
			do {
				idx++;
			} while (idx < this.Count && lang != Language.Empty && GetByIndex(idx).lang != lang);
			if (idx < this.Count) {
				return IdxToId(idx);
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Mirror of GetNextVar that walks backwards, with the same language skipping and 0 for no
		/// match.
		/// </summary>
		internal int GetPrevVar(int id) {
			int idx = IdToIdx(id);
			if (idx == -1) return 0;

			Variable thisVar = GetById(id);
			Language lang = thisVar.lang;
			if (colType.langDepend == LangDepend.Empty) lang = Language.Empty;
			do {
				idx--;
			} while (idx >= 0 && lang != Language.Empty && GetByIndex(idx).lang != lang);
			if (idx >= 0) {
				return IdxToId(idx);
			} else {
				return 0;
			}
		}

		#endregion

		/// <summary>
		/// Starts with an empty id list and map; the loaders fill both.
		/// </summary>
		protected Collection(ICmsCollectionType colType, VarPath path) {
			_itemsIDs = new List<int>();
			_values = new Dictionary<int, Variable>();

			_colType = colType;
			_path = path;
		}

		/// <summary>
		/// Copies only the type, path and empty flag. Tree data and ranks are not copied, and the
		/// list and map start empty, so each caller assigns _values, _itemsIDs and any tree fields
		/// it needs.
		/// </summary>
		protected Collection(Collection col) {
			_itemsIDs = new List<int>();
			_values = new Dictionary<int, Variable>();

			_colType = col._colType;
			_path = col._path;
			_isEmptyCol = col._isEmptyCol;
	}

		/// <summary>
		/// For a referenced collection, the shared referenced collection object itself is flagged
		/// empty; no copy is made.
		/// </summary>
		public static Collection GetEmpty(string name) {
			Collection col = null;
			IColType type = ParseName(Language.Empty, name);
			if (type is ColTypeData) {
				ColTypeData data = (ColTypeData)type;
				col = new Collection(data.colType, data.varPath);
			} else if (type is ReferencedColType) {
				col = ((ReferencedColType)type).col;
			}
			col._isEmptyCol = true;
			return col;
		}

		/// <summary>
		/// All string and scalar overloads end in the int[] overload.
		/// </summary>
		public static Collection Get(Language lang, string name) {
			return Get(lang, name, null, (int[])null);
		}
		public static Collection Get(Language lang, string name, string restrictField, int restrictId) {
			return Get(lang, name, restrictField, new int[] { restrictId });
		}
		public static Collection Get(Language lang, string name, string restrictField, string restrictSId) {
			int restrictId = VarIdUtils.DecodeInt(restrictSId);
			return Get(lang, name, restrictField, restrictId);
		}

		/// <summary>
		/// Directly defined collections load through GetFromDb, which uses the cache only without a
		/// restriction. A referenced collection comes from its parent variable. A restriction then
		/// produces a new view that shares _values and keeps only matching ids, using the same
		/// substring rule as GetFromDb and stopping at the first matching id.
		/// </summary>
		public static Collection Get(Language lang, string name, string restrictField, int[] restrictIds) {
			Collection col = null;
			IColType type = ParseName(lang, name);
			if (type is ColTypeData) {
				ColTypeData data = (ColTypeData)type;
				col = GetFromDb(data.colType, data.varPath, lang, restrictField, restrictIds);
			} else if (type is ReferencedColType) {
				col = ((ReferencedColType)type).col;
				if (!String.IsNullOrEmpty(restrictField)) {
					List<int> itemIDs = new List<int>();
					foreach (int itemID in col._itemsIDs) {
						Variable var = col.GetById(itemID);
						bool hasRestrField = false;
						string refValue = var.GetField(restrictField).Value(lang);
						foreach (int i in restrictIds) {
							if (refValue.Contains(VarIdUtils.CodeInt(i))) {
								hasRestrField = true;
								break;
							}
						}
						if (hasRestrField) {
							itemIDs.Add(itemID);
						}
					}
					Collection ncol = new Collection(col);
					ncol._values = col._values;
					ncol._itemsIDs = itemIDs;
					col = ncol;
				}
			}
			return col;
		}

		/// <summary>
		/// Decodes every string id before delegating.
		/// </summary>
		public static Collection Get(Language lang, string name, string restrictField, string[] restrictSIds) {
			List<int> restrictIds = new List<int>();
			foreach (string s in restrictSIds) {
				int id = VarIdUtils.DecodeInt(s);
				restrictIds.Add(id);
			}
			return Get(lang, name, restrictField, restrictIds.ToArray());
		}

		/// <summary>
		/// Returns null unless the name resolves to a directly defined collection.
		/// </summary>
		public static Collection Get(string name, int[] idxs) {
			Collection col = null;
			IColType type = ParseName(Language.Empty, name);
			if (type is ColTypeData) {
				ColTypeData data = (ColTypeData)type;
				col = GetFromDb(data.colType, data.varPath, idxs);
			}
			return col;
		}

		/// <summary>
		/// The full tree starts from parent id -1, so its level-0 items are those whose parentId
		/// attribute decodes to -1. It is cached per language and name.
		/// </summary>
		public static Collection GetTree(Language lang, string name) {
			Collection col = DataCacheManager.GetTreeCollection(lang, name);
			if (col == null) {
				col = GetTree(lang, name, -1);
				DataCacheManager.SaveTreeCollection(lang, col);
			}
			return col;
		}

		/// <summary>
		/// Tree loading without the cache; it returns null for referenced collections.
		/// </summary>
		public static Collection GetTree(Language lang, string name, int parentId) {
			Collection col = null;
			IColType type = ParseName(lang, name);
			if (type is ColTypeData) {
				ColTypeData data = (ColTypeData)type;
				col = GetTreeFromDb(data.colType, data.varPath, lang, parentId);
			}
			return col;
		}

		/// <summary>
		/// Resolves a collection name step by step. A ReferencedVarType replaces the name with its
		/// target and parses again. A field of type ReferenceCollectionType returns the parent
		/// variable's collection at once. A null type leaves vType null, which GetColType treats as
		/// a root collection. Any other unknown type throws.
		/// </summary>
		private static IColType ParseName(Language lang, string name) {
			CmsVarType vType = null;
			VarPath vPath = null;
			bool ss_ok = false;
			while (!ss_ok) {
				vPath = VarPath.ParseFieldName(name);
				IVarType type = Variable.GetType(vPath, name);
				if (type == null) {
					ss_ok = true;
				} else if (type is CmsVarType) {
					vType = (CmsVarType)type;
					if (vType != null && vType[vPath.fieldName] is ReferenceCollectionType) {
						Variable parent = Variable.Get(vPath.parentVariable);
						Collection refCol = parent.GetCollection(lang, vPath.fieldName);
						return new ReferencedColType(refCol);
					} else {
						ss_ok = true;
					}
				} else if (type is CompoundedVarType) {
					ss_ok = true;
				} else if (type is ReferencedVarType) {
					name = ((ReferencedVarType)type).varName;
				} else if (type is ColPropertiesVarType) {
					ss_ok = true;
				} else {
					throw new WrongImplementationException("Ex 452");
				}
			}

			// The path is absolutized before use as the lookup key for queries and caching.
			ICmsCollectionType cType = GetColType(vType, vPath.fieldName, name);
			vPath.Absolutize();
			return new ColTypeData(cType, vPath);
		}

		/// <summary>
		/// With a variable type, the named field must be a collection type. Without one, fieldName
		/// must name a root collection, root file collection or root spammer element in the site
		/// configuration; anything else throws.
		/// </summary>
		protected static ICmsCollectionType GetColType(CmsVarType vType, string fieldName, string name) {
			if (vType != null) {
				CmsFieldType fType = vType[fieldName];
				if (!fType.isCollectionType) {
					throw new CmsVariableNameException("Proměnná *{2}* nemá požadovnou kolekci *{1}* (požadovaná proměnná: *{2}*)", "", fieldName, name);
				} else {
					return (ICmsCollectionType)fType;
				}
			} else {
				// Toto je vrcholova kolekce
				SiteRootElements.IRootElement el = SiteConfigCacheObject.GetRootObject(fieldName);
				if (el is SiteRootElements.RootCollectionElement)
					return el.colType;
				if (el is SiteRootElements.RootFileCollectionElement)
					return el.colType;
				if (el is SiteRootElements.RootSpammerElement)
					return el.colType;

				throw new CmsVariableNameException("Kolekce *{0}* není v konfigurační souboru definována (požadovaná proměnná: *{1}*).", fieldName, name);
			}
		}



		/// <summary>
		/// The new variable gets a path with item id 0 and is not added to the collection; a
		/// language-independent type forces Language.Empty.
		/// </summary>
		public Variable GetEmptyVariable(Language lang) {
			if (colType.langDepend == LangDepend.Empty) lang = Language.Empty;
			return new Variable(lang, _colType.itemType, VarPath.ConvertToVarPath(_path, 0), this);
		}

		public int Add(Variable var, int treeParentID) {
			return Add(var, treeParentID, -1, null);
		}
		public int Add(Variable v) {
			return Add(v, 0, -1, null);
		}

		public int AddWithID(Variable var, int treeParentID, int preferredID) {
			return Add(var, treeParentID, preferredID, null);
		}
		public int AddWithID(Variable var, int preferredID) {
			return Add(var, 0, preferredID, null);
		}
		internal int Import(Variable v, int preferredId, TimeCreatedChanged t) {
			return Add(v, 0, preferredId, t);
		}
		/// <summary>
		/// Item type names must match the collection's. The store assigns the id, and callers pass
		/// -1 when they have no preferred id. The new item is appended at the end of this view
		/// without re-sorting, and only when this is not an empty collection.
		/// </summary>
		protected int Add(Variable var, int treeParentId, int preferredId, TimeCreatedChanged t) {
			if (var.varType.name != _colType.itemType.name) {
				throw new CmsArgumentException("Variable added to collection must have same type as collection.");
			}
			int dbId = VarDbUtils.AddToCollection(var, treeParentId, preferredId, t);
			if (!_isEmptyCol) {
				_itemsIDs.Add(dbId);
				_values[dbId] = var;
			}
			return dbId;
		}

		/// <summary>
		/// Removes the item from the store and from this view's order; its _values entry stays.
		/// </summary>
		public void Delete(int id) {
			VarDbUtils.DeleteVariable(colName, id);
			_itemsIDs.Remove(id);
		}
		/// <summary>
		/// Deletes only the items in this view, which can be a filtered or paged subset.
		/// </summary>
		public void DeleteAllItems() {
			foreach (int id in _itemsIDs) {
				VarDbUtils.DeleteVariable(colName, id);
			}
			_itemsIDs.Clear();
		}

		public void Sort(IComparer<int> comparer) {
			_itemsIDs.Sort(comparer);
		}

		public void Sort(Language lang, Order order) {
			Sort(lang, order, false);
		}
		public void Sort(Language lang) {
			SortByDefault(lang, false);
		}

		public void SortTree(Language lang, Order order) {
			Sort(lang, order, true);
		}
		public void SortPC(Language lang, Order order) {
			Sort(lang, order, false);
		}
		protected void SortByDefault(Language lang, bool asTree) {
			SortByDefault(null, lang, asTree);
		}
		/// <summary>
		/// Custom and Tree sort ascending on orderField, and CustomDesc sorts descending.
		/// CmsDefined uses the configured order only when it is not empty; otherwise the current
		/// order is kept. Any other default order type throws.
		/// </summary>
		protected void SortByDefault(ITran tran, Language lang, bool asTree) {
			if (colType.defaultOrderType == DefaultOrderType.Custom) {
				InnerSort(tran, lang, Order.GetSimple("orderField", OrderDirection.Asc), asTree);
			} else
				if (colType.defaultOrderType == DefaultOrderType.CustomDesc) {
					InnerSort(tran, lang, Order.GetSimple("orderField", OrderDirection.Desc), asTree);
				} else
					if (colType.defaultOrderType == DefaultOrderType.Tree) {
						InnerSort(tran, lang, Order.GetSimple("orderField", OrderDirection.Asc), asTree);
					} else if (colType.defaultOrderType == DefaultOrderType.CmsDefined) {
						if (!_colType.defaultOrder.IsEmpty) {
							InnerSort(tran, lang, _colType.defaultOrder, asTree);
						}
					} else {
						// pokud se nejedna o zadny z popisanych typu, nemelo by se sem dojit
						throw new WrongImplementationException("Ex 59");
					}
		}

			protected void Sort(Language lang, Order order, bool asTree) {
			InnerSort(null, lang, order, asTree);
		}
		/// <summary>
		/// An empty order changes nothing. Fields are checked before sorting, a tree-aware comparer
		/// is chosen for trees, and tree fields are recomputed afterwards because isLasts depends
		/// on position.
		/// </summary>
		protected void InnerSort(ITran tran, Language lang, Order order, bool asTree) {
			if (!order.IsEmpty) {
				VerifySortFields(order);
				IComparer<int> comparator;
				if (asTree) {
					comparator = new TreeCollectionComparer(this, lang, order);
				} else {
					comparator = new CollectionComparer2(this, lang, order);
				}
				_itemsIDs.Sort(comparator);
				// Vypocet data pro zobrazeni stromu
				if (asTree) {
					CalculateTreeFields();
				}
			}
		}

		/// <summary>
		/// Every field must exist in the item type and be sortable; checking stops at the first
		/// field named id.
		/// </summary>
		protected void VerifySortFields(Order order) {
			foreach (OrderField item in order) {
				if (item.fieldName == "id") return;
				CmsFieldType type = _colType.itemType[item.fieldName];
				if (type.isEmptyType) {
					throw new CmsSortException("Kolekce *{0}* neobsahuje pole *{1}*", colName, item.fieldName);
				}
				if (!type.isSortable) {
					throw new CmsSortException("Pole *{1}* kolekce *{0}* není tříditelné. Podle tohoto pole nelze třídit.", colName, item.fieldName);
				}
			}
		}

		/// <summary>
		/// Paging for flat views. List.GetRange throws when startIdx or count lies outside the
		/// list; _values is shared and tree data is not carried over.
		/// </summary>
		public Collection GetRange(int startIdx, int count) {
			Collection col = new Collection(this);
			col._itemsIDs = _itemsIDs.GetRange(startIdx, count);
			col._values = _values;
			return col;
		}

		public IPageableCol GetRangePC(int startIdx, int count) {
			return GetRange(startIdx, count);
		}

		/// <summary>
		/// Counts level-0 items, the number of top-level branches that GetTreeRange pages over.
		/// </summary>
		public int GetTreeCount() {
			int cnt = 0;
			foreach (int id in _itemsIDs) {
				if (_treeInfos[id].level == 0) cnt++;
			}
			return cnt;
		}
		/// <summary>
		/// Pages by top-level branches, keeping each branch with all items below it. Example:
		/// levels [0,1,0,1,1,0] with startIdx 1 and count 1 give si 2 and ei 5, so positions 2 to 4
		/// are kept. A start past the last branch gives an empty view; a range reaching the end
		/// runs to the list end.
		/// </summary>
		public Collection GetTreeRange(int startIdx, int count) {
			int si = -1;
			int ei = -1;
			int cnt = 0;
			for (int ii = 0; ii < _itemsIDs.Count; ii++) {
				if (_treeInfos[_itemsIDs[ii]].level == 0) {
					if (cnt == startIdx) {
						si = ii;
					}
					if (cnt == startIdx + count) {
						ei = ii;
						break;
					}
					cnt++;
				}
			}
			if (si > -1 && ei == -1) {
				ei = _itemsIDs.Count;
			}
			if (si == -1) {	// neplatne hodnoty startIdx, count
				si = 0;
				ei = 0;
			}

			Collection col = new Collection(this);
			col._itemsIDs = _itemsIDs.GetRange(si, (ei - si));
			col._values = _values;
			col._maxTreeLevel = _maxTreeLevel;
			col._treeInfos = _treeInfos;
			return col;
		}
		/// <summary>
		/// Picks the items at the given positions, in the order given; shared tree data is reused
		/// without recomputing isLasts.
		/// </summary>
		public Collection GetRange(int[] idxs) {
			Collection col = new Collection(this);
			foreach (int idx in idxs) {
				col._itemsIDs.Add(_itemsIDs[idx]);
			}
			col._values = _values;
			col._maxTreeLevel = _maxTreeLevel;
			col._treeInfos = _treeInfos;
			return col;
		}
		/// <summary>
		/// Each position in idxs is taken in this collection's order. Ancestors from its parents
		/// path that are not yet present are added first, so every selected item appears under its
		/// chain. isLasts is then recomputed for the new membership.
		/// </summary>
		public Collection GetRangeFromTree(int[] idxs) {
			Collection col = new Collection(this);
			col._values = _values;

			for (int ii = 0; ii < this.Count; ii++) {
				int itemId = _itemsIDs[ii];
				if (Arr.Contains(idxs, ii)) {
					foreach (int parent in _treeInfos[itemId].parents) {
						if (!col._itemsIDs.Contains(parent) && itemId != parent) {
							col._itemsIDs.Add(parent);
						}
					}
					col._itemsIDs.Add(itemId);
				}
			}
			col._maxTreeLevel = _maxTreeLevel;
			col._treeInfos = _treeInfos;
			col.CalculateTreeFields();
			return col;
		}
		public Collection GetTreeExpanded(int id) {
			Variable vex = GetById(id);
			return GetTreeExpanded(vex);
		}
		/// <summary>
		/// Keeps all top-level items, plus every item whose parent lies on the path from the root
		/// to vex. Example: vex path {3, 7} keeps the roots, the children of 3 and the children of
		/// 7. With a null vex, only top-level items remain.
		/// </summary>
		protected Collection GetTreeExpanded(Variable vex) {
			Collection col = new Collection(this);
			col._values = _values;

			foreach (Variable var in this) {
				bool addIt = false;
				if (var.treeInfo.level == 0) {
					addIt = true;
				} else {
					if (vex != null) {
						if ((Arr.Contains(vex.treeInfo.parents, var.treeInfo.parentId))) {
							addIt = true;
						}
					}
				}
				if (addIt) {
					col._itemsIDs.Add(var.id);
				}
			}

			col._maxTreeLevel = _maxTreeLevel;
			col._treeInfos = _treeInfos;
			col.CalculateTreeFields();
			return col;
		}
		/// <summary>
		/// Keeps vex and its descendants, since every parents path includes the item itself. The
		/// kept variables are re-created for the new collection in a copied map. Their tree infos
		/// are copied and trimmed by vex's level, and the depth is reduced by the same amount.
		/// </summary>
		public Collection GetTreeSubset(int id) {
			Variable vex = GetById(id);
			if (vex == null) {
				throw new CmsException("pozdovana promenna neni clenem kolekce");
			}
			Collection col = new Collection(this);
			col._values = new Dictionary<int, Variable>(_values);

			foreach (Variable var in this) {
				bool addIt = false;
				if (vex != null) {
					if ((Arr.Contains(var.treeInfo.parents, vex.id))) {
						addIt = true;
					}
				}
				if (addIt) {
					Variable subVar = new Variable(var, col);
					col._values[subVar.id] = subVar;
					col._itemsIDs.Add(var.id);
				}
			}

			col._maxTreeLevel = _maxTreeLevel - vex.treeInfo.level;

			col._treeInfos = new Dictionary<int, TreeInfo>();
			int level = vex.treeInfo.level;
			for (int ii = 0; ii < col.Count; ii++) {
				TreeInfo ti = this._treeInfos[col._itemsIDs[ii]].Copy();
				ti.Trim(level);
				col._treeInfos[col._itemsIDs[ii]] = ti;
			}
			col.CalculateTreeFields();
			return col;
		}

		/// <summary>
		/// Reloads the whole collection by name in Language.Empty and scans every loaded value, not
		/// just this view. It returns 0 when there are no items or all orderField values are at
		/// most 0.
		/// </summary>
		internal int GetMaxSortValue() {
			int max = 0;
			Collection col = Collection.Get(Language.Empty, colName);
			foreach (Variable var in col._values.Values) {
				string name = "orderField";
				int value = (int)var.GetField(name).RealValue(Language.Empty);
				if (value > max) {
					max = value;
				}
			}
			return max;
		}


		/// <summary>
		/// Walks backwards. donotdraw[k] stays true until an item at level k + 1 is seen, and is
		/// reset once an item at level k or above is passed. An item at level L copies the first L
		/// flags, so isLasts[L-1] says it is the last child of its parent. Example: levels [0,1,1]
		/// make the third item last and the second not.
		/// </summary>
		protected void CalculateTreeFields() {
			List<bool> donotdraw = new List<bool>(new bool[this._maxTreeLevel]);
			for (int ii = 0; ii < donotdraw.Count; ii++) {
				donotdraw[ii] = true;
			}
			for (int ii = _itemsIDs.Count - 1; ii >= 0; ii--) {
				int id = _itemsIDs[ii];
				TreeInfo ti = _treeInfos[id];
				bool[] isLasts = new bool[ti.level];
				if (ti.level > 0) {
					donotdraw.CopyTo(0, isLasts, 0, ti.level);
					donotdraw[ti.level - 1] = false;
				}
				for (int jj = ti.level; jj < _maxTreeLevel; jj++) {
					donotdraw[jj] = true;
				}
				ti.isLasts = isLasts;
				_treeInfos[id] = ti;
			}
		}
		/// <summary>
		/// Tree collections delegate so that hidden branches drop their descendants; flat ones keep
		/// each item that SecureUtils.VyhodnotPrava allows.
		/// </summary>
		public Collection ApplySecurity(Language lang, string visibleFor, string hiddenFor) {
			if (_treeInfos != null) {
				return ApplySecurityTree(lang, visibleFor, hiddenFor);
			}
			Collection col = new Collection(this);
			col._values = _values;
			for (int ii = 0; ii < this.Count; ii++) {

				bool isAllowed = SecureUtils.VyhodnotPrava(lang, visibleFor, hiddenFor, this[ii]);
				if (isAllowed) {
					col._itemsIDs.Add(_itemsIDs[ii]);
				}
			}
			return col;
		}
		/// <summary>
		/// After a denied item, later items deeper than it, its descendants in tree order, are
		/// skipped without checking. Example: levels [0,1,2,1] with the level-1 item denied skip
		/// the level-2 item but check the last one. The depth is taken from the kept items only.
		/// </summary>
		protected Collection ApplySecurityTree(Language lang, string visibleFor, string hiddenFor) {
			Collection col = new Collection(this);
			col._values = _values;
			int maxlevel = 0;
			int notOkLevel = -1;
			col._treeInfos = new Dictionary<int, TreeInfo>();

			for (int ii = 0; ii < this.Count; ii++) {
				if (notOkLevel != -1) {
					if (_treeInfos[this[ii].id].level > notOkLevel) {
						continue;
					}
				}
				notOkLevel = -1;
				bool isAllowed = SecureUtils.VyhodnotPrava(lang, visibleFor, hiddenFor, this[ii]);
				if (isAllowed) {
					maxlevel = Math.Max(maxlevel, _treeInfos[this[ii].id].level);
					col._itemsIDs.Add(_itemsIDs[ii]);
					col._treeInfos[this[ii].id] = _treeInfos[this[ii].id];
				} else {
					notOkLevel = _treeInfos[this[ii].id].level;
				}
			}
			col._maxTreeLevel = maxlevel;
			col.CalculateTreeFields();
			return col;
		}

		public IPageableCol ApplySecurityPC(Language lang, string visibleFor, string hiddenFor) {
			return ApplySecurity(lang, visibleFor, hiddenFor);
		}
	}
}
