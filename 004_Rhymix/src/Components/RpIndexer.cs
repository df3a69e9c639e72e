using System.Collections.Generic;
using System.Web.UI;

namespace Bet.AppBase.UI
{
	/// <summary>
	/// Indexer položek repeateru (i vnořených repeaterů, které ho sdílejí): pořadí, jméno (id), úroveň
	/// a stav rozbalení položek; zapisuje JS pole {ID}Alevels, {ID}Astate, {ID}Anames, {ID}Atypes pro tables.js.
	/// </summary>
	public class RpIndexer
	{
		/// <summary>
		/// Index jedné položky.
		/// </summary>
		public class RpIndex
		{
			protected RpIndexer _indexer;

			internal RpIndex(RpIndexer indexer, int idx)
			{
				_indexer = indexer;
				this.idx = idx;
			}

			public int idx { get; protected set; }

			/// <summary>Jméno (id) položky</summary>
			public object itemName { get; set; }

			public int level { get; set; }

			public int itemType { get; set; }

			/// <summary>Jméno indexeru (ID repeateru, který ho vytvořil)</summary>
			public string indexName
			{
				get { return _indexer.name; }
			}

			/// <summary>ID řádku položky</summary>
			public string fullName
			{
				get { return indexName + "-" + idx; }
			}

			internal bool isExpanded
			{
				get { return _indexer.IsExpanded(this); }
			}

			/// <summary>Jsou rozbaleni všichni nadřazení (položky s nižší úrovní před touto)?</summary>
			public bool isInExpandedGroup
			{
				get { return _indexer.IsInExpandedGroup(this); }
			}
		}

		protected string name;
		protected RpItemIds _expanded;
		protected List<RpIndex> _items = new List<RpIndex>();

		public RpIndexer(SimpleRepeater rp)
		{
			name = rp.ID;
		}

		/// <param name="expanded">Rozbalené položky; null = všechny rozbalené</param>
		public RpIndexer(StructuredRepeater rp, RpItemIds expanded)
			: this(rp)
		{
			_expanded = expanded;
		}

		public RpIndex GetNextItem()
		{
			var ix = new RpIndex(this, _items.Count);
			_items.Add(ix);
			return ix;
		}

		protected bool IsExpanded(RpIndex ix)
		{
			return _expanded == null || _expanded.Contains(ix.itemName);
		}

		protected bool IsInExpandedGroup(RpIndex ix)
		{
			var lv = ix.level;
			for (var i = ix.idx - 1; i >= 0 && lv > 0; i--)
			{
				var p = _items[i];
				if (p.level < lv)
				{
					if (!IsExpanded(p))
						return false;
					lv = p.level;
				}
			}
			return true;
		}

		/// <summary>
		/// Zapise JS pole: urovne, stavy (0 sbaleno, 1 rozbaleno, 2 polozka bez podrizenych), jmena a typy polozek.
		/// </summary>
		public void WriteJsArrays(bool fillNames)
		{
			var n = _items.Count;
			// jmena mohou dat i radky (RpRow.IdField...), ne jen repeater
			fillNames = fillNames || _items.Exists(it => it.itemName != null);
			var levels = new int[n];
			var state = new int[n];
			var types = new int[n];
			var names = new string[fillNames ? n : 0];
			for (var i = 0; i < n; i++)
			{
				var ix = _items[i];
				levels[i] = ix.level;
				if (i + 1 < n && _items[i + 1].level > ix.level)
					state[i] = IsExpanded(ix) ? 1 : 0;
				else
					state[i] = 2;
				types[i] = ix.itemType;
				if (fillNames)
					names[i] = ix.itemName == null ? "" : ix.itemName.ToString();
			}
			JsUtils.RegisterJsVariable(name + "Alevels", levels);
			JsUtils.RegisterJsVariable(name + "Astate", state);
			JsUtils.RegisterJsVariable(name + "Anames", names);
			JsUtils.RegisterJsVariable(name + "Atypes", types);
		}

		/// <summary>
		/// Nejbližší nadřazený IRpIndexControler.
		/// </summary>
		public static IRpIndexControler GetIndexControler(Control c)
		{
			for (var p = c.Parent; p != null; p = p.Parent)
				if (p is IRpIndexControler)
					return (IRpIndexControler) p;
			return null;
		}

		/// <summary>
		/// IRpIndexControler s daným ID (hledá se v naming containerech od c nahoru).
		/// </summary>
		public static IRpIndexControler GetIndexControler(Control c, string indexerID)
		{
			for (var nc = c.NamingContainer; nc != null; nc = nc.NamingContainer)
			{
				var ic = nc.FindControl(indexerID) as IRpIndexControler;
				if (ic != null)
					return ic;
			}
			return null;
		}

		/// <summary>
		/// Index položky, ve které je control.
		/// </summary>
		public static RpIndex GetIndex(Control c)
		{
			return GetIndex(c, ControlUtils.DataContainer(c));
		}

		public static RpIndex GetIndex(Control c, IDataContainer container)
		{
			var ic = GetIndexControler(c);
			if (ic == null || ic.indexer == null || container == null)
				return null;
			var items = ic.indexer._items;
			var i = container.ItemIndex;
			return i >= 0 && i < items.Count ? items[i] : null;
		}
	}
}
