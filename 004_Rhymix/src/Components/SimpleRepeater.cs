/*
 * A repeater that builds its items itself during DataBind, not from CreateChildControls. Each data
 * item takes the next entry from an RpIndexer. The indexer is the repeater's own, the parent's
 * when the repeater is nested, or a named one given by indexerID; only the repeater owning it
 * writes its JS arrays. DataBind may run only once, and OnPreRender calls it if the page did not.
 * Selection travels in a hidden field named after the ID plus "Selected", with values joined by
 * "^^".
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI
{
	/// <summary>
	/// Víceúrovňový indexovaný repeater.
	/// </summary>
	public class SimpleRepeater : Repeater, IRpIndexControler
	{
		public RpItemIdType IdItemType { get; set; }

		public string idField { get; set; }

		public string idMethod { get; set; }

		public string idName { get; set; }

		public string sourceField { get; set; }

		public string sourceMethod { get; set; }

		public bool isNested { get; set; }

		public string indexerID { get; set; }

		public bool IsSelectable { get; set; }

		/// <summary>
		/// Both selection accessors use hSelected, which is only created in OnInit.
		/// </summary>
		public int[] selectedItemsInt
		{
			get { return Strings.SplitToInt(hSelected.Value, "^^"); }
			set { hSelected.Value = Strings.Join("^^", value); }
		}

		public string[] selectedItems
		{
			get { return Strings.Split_ext(hSelected.Value, "^^"); }
			set { hSelected.Value = Strings.Join("^^", value); }
		}

		/// <summary>
		/// javascriptova funkce, ktera se spusti, pokud uzivatel provede SHIFT selekci polozek.
		/// Pokud je prazdna, pak se SHIFT selekce provadi vzestupnym selectovanim.
		/// </summary>
		public string onShiftSelect { get; set; }

		public RpIndexer indexer { get; protected set; }

		/// <summary>
		/// Copied to every generated item's EnableViewState.
		/// </summary>
		public bool EnableRowViewState { get; set; }

		protected Hidden hSelected;
		protected bool _wasBinded;

		protected bool isAltSource
		{
			get
			{
				return (sourceMethod != null && sourceMethod != "")
				       || (sourceField != null && sourceField != "");
			}
		}

		/// <summary>
		/// Used when the source yields no items.
		/// </summary>
		public ITemplate NoContentTemplate { get; set; }

		/// <summary>
		/// Header, Item, AltItem, Separator, Footer and NoContent give markup inner-element names
		/// for the matching templates.
		/// </summary>
		[Category("Content")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ITemplate Header
		{
			get { return HeaderTemplate; }
			set { HeaderTemplate = value; }
		}

		[Category("Content")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ITemplate Item
		{
			get { return ItemTemplate; }
			set { ItemTemplate = value; }
		}

		[Category("Content")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ITemplate AltItem
		{
			get { return AlternatingItemTemplate; }
			set { AlternatingItemTemplate = value; }
		}

		[Category("Content")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ITemplate Separator
		{
			get { return SeparatorTemplate; }
			set { SeparatorTemplate = value; }
		}

		[Category("Content")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ITemplate Footer
		{
			get { return FooterTemplate; }
			set { FooterTemplate = value; }
		}

		[Category("Content")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ITemplate NoContent
		{
			get { return NoContentTemplate; }
			set { NoContentTemplate = value; }
		}

		/// <summary>
		/// Left empty so items exist only once DataBind has created them.
		/// </summary>
		protected override void CreateChildControls()
		{
		}

		public SimpleRepeater()
		{
			EnableRowViewState = true;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			hSelected = new Hidden();
			hSelected.ID = ID + "Selected";
			// Restores the posted selection, so it survives a postback.
			hSelected.Value = Page.Request[ID + "Selected"];
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Does not call base.OnPreRender.
			if (!_wasBinded)
				DataBind();
		}

		protected override void Render(System.Web.UI.HtmlTextWriter w)
		{
			if (IsSelectable)
				hSelected.RenderControl(w);
			base.Render(w);
		}

		protected virtual void InitializeIndexer()
		{
			indexer = new RpIndexer(this);
		}

		// Umoznuje zmenu stavu indexeru. Napriklad presunout do nove group
		protected virtual void ModifyIndexValues(object dataItem, RpIndexer.RpIndex ix)
		{
		}

		public override void DataBind()
		{
			// Any second call throws.
			if (_wasBinded)
				throw new InvalidOperationException("DataBind nelze vyvolat vicekrat.");

			bool nested = isNested || !Strings.IsNullOrEmpty(indexerID);

			// A nested repeater cannot be selectable; the two are rejected together.
			if (IsSelectable && nested)
				throw new ArgumentException("Repeater nesmi byt soucasne oznacen jako nested i selectable.");

			BeforeDataBind();
			
			if (!Strings.IsNullOrEmpty(indexerID))
			{
				var pi = RpIndexer.GetIndexControler(this, indexerID);
				if (pi == null)
					throw new ArgumentException(
						string.Format("Control SimpleRepeater {0}: indexer specified in attribute indexerID was not founded.", ID));
				indexer = pi.indexer;
			}
			else if (isNested)
			{
				var pi = RpIndexer.GetIndexControler(this);
				if (pi == null)
					throw new ArgumentException(
						string.Format("Control SimpleRepeater {0} is marked as nested, but parent indexer was not founded.", ID));
				indexer = pi.indexer;
			}
			else			
				InitializeIndexer();

			// A value from sourceField or sourceMethod replaces DataSource before enumeration.
			if (isAltSource)
				PopulateAltDataSource();

			// Returns without setting _wasBinded, so a later call such as the one in OnPreRender
			// can bind again.
			if (DataSource == null)
			{
				return;
			}
			IEnumerable col = null;
			if (DataSource is IEnumerable)
				col = (IEnumerable) DataSource;
			else
				col = new[] {DataSource};

			Controls.Clear();
			// Marks child controls as created, so the framework does not call CreateChildControls
			// on top of the items built here.
			ChildControlsCreated = true;
			// A limit of 0 means no limit.
			CreateItems(col, 0);

			// Only a repeater that owns its indexer writes the JS arrays. Names are included when
			// any ID source is set.
			if (!isNested && Strings.IsNullOrEmpty(indexerID))
			{
				var fillNames = ((idMethod != null && idMethod != "") || (idField != null && idField != "") || idName != null);
				indexer.WriteJsArrays(fillNames);
			}

			if (!Strings.IsNullOrEmpty(onShiftSelect))
				JsUtils.RegisterJsVariable(ID + "OnShiftSelect", onShiftSelect);
			if (IsSelectable)
				JsUtils.OnLoad(JsPriority.First, "BetJs.Tables.SetSelected('{0}');", ID);

			_wasBinded = true;
		}

		/// <summary>
		/// Reads from the enclosing data container's item, e.g. a parent repeater row. sourceField
		/// wins over sourceMethod, and a null result leaves DataSource unchanged.
		/// </summary>
		protected void PopulateAltDataSource()
		{
			object dataItem = null;
			var container = ControlUtils.DataContainer(this);
			if (container != null)
				dataItem = container.DataItem;

			object des = null;
			try
			{
				if (sourceField != null && sourceField != "")
					des = Intro.PropertyObject(sourceField, dataItem);
				else if (sourceMethod != null && sourceMethod != "")
					des = Intro.MethodObject(sourceMethod, ControlUtils.AspContainer(this), dataItem, this);
			}
			catch (IntroException ex)
			{
				throw new IntroException("{0} ({1})", ex.Message, ControlUtils.AspContainer(this));
			}
			if (des != null)
				DataSource = des;
		}


		protected virtual void BeforeDataBind()
		{
		}

		/// <summary>
		/// Items past the limit are counted but not written, so the return value is the full count.
		/// For three items the output is: Header(0), Item, Separator(1), Item, Separator(2), Item,
		/// Footer(3). With no items, only index -1 is written, which selects NoContentTemplate.
		/// </summary>
		protected virtual int CreateItems(IEnumerable source, int limit)
		{
			bool first = false;
			int i = 0;
			foreach (var d in source)
			{
				if (limit != 0 && i >= limit)
				{
					++i;
					continue;
				}
				if (!first)
				{
					WriteSection(i, ListItemType.Header);
					first = true;
				}
				else
					WriteSection(i, ListItemType.Separator);

				object id = null;
				if (idMethod != null && idMethod != "")
					id = Intro.MethodObject(idMethod, ControlUtils.AspContainer(this), d);
				else if (idField != null && idField != "")
					id = Intro.PropertyObject(idField, d);
				else if (idName != null)
					id = idName;

				// The index passed to WriteItem is the indexer's idx, not the local counter, and
				// it drives AltItem selection.
				var ix = indexer.GetNextItem();
				ix.itemName = id;
				ModifyIndexValues(d, ix);
				WriteItem(d, ix.idx);
				++i;
			}
			if (first)
				WriteSection(i, ListItemType.Footer);
			if (!first)
				WriteSection(-1, ListItemType.Header);
			return i;
		}

		protected void WriteSection(int idx, ListItemType itemType)
		{
			var tpl = SelectSectionTemplate(idx, itemType);
			WriteSection(tpl, itemType);
		}

		protected void WriteSection(ITemplate t, ListItemType itemType)
		{
			if (t != null)
			{
				var li = new gRepeaterItem(0, itemType, this);
				li.EnableViewState = EnableRowViewState;
				t.InstantiateIn(li);
				// Separators get 0 as their data item. Header and footer get the whole DataSource.
				object dataItem = 0;
				if (itemType == ListItemType.Header || itemType == ListItemType.Footer)
					dataItem = DataSource;
				li.DataItem = dataItem;
				// The item is added to Controls before DataBind, so binding expressions run inside
				// the control tree.
				Controls.Add(li);
				li.DataBind();
			}
		}

		protected virtual void WriteItem(object dataItem, int idx)
		{
			var tpl = SelectItemTemplate(dataItem, idx);
			WriteItem(tpl, dataItem, idx);
		}

		protected virtual void WriteItem(ITemplate tpl, object dataItem, int idx)
		{
			if (tpl != null)
			{
				var li = new gRepeaterItem(idx, ListItemType.Item, this);
				li.EnableViewState = EnableRowViewState;
				var d = ModifyDataItem(dataItem);
				// DataItem is set before the template is instantiated.
				li.DataItem = d;
				tpl.InstantiateIn(li);
				Controls.Add(li);
				li.DataBind();
			}
		}

		protected virtual object ModifyDataItem(object dataItem)
		{
			return dataItem;
		}

		protected virtual ITemplate SelectItemTemplate(object dataItem, int idx)
		{
			ITemplate tpl = ItemTemplate;
			// Odd indexes such as 1 and 3 use AlternatingItemTemplate when it exists.
			if ((idx%2 == 1) && (AlternatingItemTemplate != null))
				tpl = AlternatingItemTemplate;
			return tpl;
		}

		protected virtual ITemplate SelectSectionTemplate(int idx, ListItemType itemType)
		{
			if (idx == -1)
				return NoContentTemplate;
			if (itemType == ListItemType.Header)
				return HeaderTemplate;
			if (itemType == ListItemType.Separator)
				return SeparatorTemplate;
			if (itemType == ListItemType.Footer)
				return FooterTemplate;
			return null;
		}
	}
}
