/*
 * Serves as the abstract base for repeaters that list search results: it runs a search from
 * configured fields, priorities and accent settings, and leaves item layout to subclasses.
 * DataBind empties the control, turns the DataSource into an enumerable and passes it to the
 * subclass's CreateItems. Subclasses can get results through GetSource, trim them with ApplyPager,
 * and add rows with WriteItem and Coalesce. Child controls are built only by DataBind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Bet.AppBase.UI;
using Bet.JellyPot.Search;
using GalviRen;

namespace Bet.JellyPot.UI.Search
{
	public abstract class BaseSearchRepeater : System.Web.UI.WebControls.Repeater, IContainerable
	{
		#region setup a properties

		public String fields { get; set; }
		public String priorities { get; set; }
		public bool includeAllFields { get; set; }
		/// <summary>
		/// When null, accent handling comes from the ignoreAccents attribute in the runtime
		/// configuration.
		/// </summary>
		public bool? ignoreAccents { get; set; }

		#endregion

		#region Protected Fields

		protected bool _isBinded;
		protected ITemplate _noContentTemplate;

		#endregion Protected Fields

		#region template properties

		public ITemplate NoContentTemplate { get { return _noContentTemplate; } set { _noContentTemplate = value; } }
		public ITemplate Header { get { return this.HeaderTemplate; } set { this.HeaderTemplate = value; } }
		public ITemplate Item { get { return this.ItemTemplate; } set { this.ItemTemplate = value; } }
		public ITemplate AltItem { get { return this.AlternatingItemTemplate; } set { this.AlternatingItemTemplate = value; } }
		public ITemplate Separator { get { return this.SeparatorTemplate; } set { this.SeparatorTemplate = value; } }
		public ITemplate Footer { get { return this.FooterTemplate; } set { this.FooterTemplate = value; } }
		//alias
		public ITemplate NoContent { get { return this.NoContentTemplate; } set { this.NoContentTemplate = value; } }

		#endregion template properties

		public string container { get { return null; } }

		public BaseSearchRepeater()
		{
			this._isBinded = false;
		}

		/// <summary>
		/// Left empty so that rows are created only by DataBind, never by the Repeater's own child
		/// creation.
		/// </summary>
		protected override void CreateChildControls()
		{
			//out
		}

		public override void DataBind()
		{
			this.Controls.Clear();
			// Marks children as created so the framework does not try to create them again after
			// the items are added below.
			this.ChildControlsCreated = true;
			// A null DataSource leaves the control empty and _isBinded false.
			if (this.DataSource == null)
				return;
			IEnumerable DataCol = null;
			if (DataSource is IEnumerable)
				DataCol = (IEnumerable)DataSource;
			else
			{
				// A single non-enumerable object is wrapped in a one-element list, so CreateItems
				// always gets a sequence.
				DataCol = new System.Collections.ArrayList();
				((System.Collections.ArrayList)DataCol).Add(DataSource);
			}

			CreateItems(DataCol);
			_isBinded = true;
		}

		protected abstract void CreateItems(IEnumerable source);

		protected virtual SearchResultCol GetSource()
		{
			String searchPhase = SearchUtils.GetSearchPhrase();
			SearchMode searchMode = SearchUtils.GetSearchMode();
			return GetSource(searchPhase, searchMode);
		}

		protected CollationMode GetCurrentCollationMode()
		{
			// For example, with ignoreAccents unset and the config attribute true the result is
			// insensitive, while ignoreAccents set to false stays sensitive whatever the config
			// says.
			CollationMode cOut = CollationMode.AccentSenzitive;
			if (ignoreAccents.HasValue == false)
			{
				bool ignor = Conv.ToBool(RuntimeConfig.Current.GetNodeValue("/Settings/Misc/Search/@ignoreAccents"));
				if (ignor)
					cOut = CollationMode.AccentInsezitive;
			}
			else if (ignoreAccents.Value)
			{
				cOut = CollationMode.AccentInsezitive;
			}
			return cOut;
		}

		protected virtual SearchResultCol GetSource(String searchPhase, SearchMode sm)
		{
			SearchFields sFields = SearchFields.VerifyAndCreate(fields, priorities, includeAllFields);
			// An invalid field setup yields null with no search run, so callers must handle a null
			// result.
			if (sFields == null)
				return null;

			CollationMode cMode = GetCurrentCollationMode();

			SearchDefinition sDef = new SearchDefinition(
				sFields,
				sm,
				LangControlUtils.GetLangForControl(this),
				cMode,
				searchPhase);

			SearchResultCol results = SearchModule.Current.Search(sDef);
			return results;
		}

		protected IPageableCol ApplyPager(IPageableCol col)
		{
			return ApplyPager(col, 0);
		}

		protected IPageableCol ApplyPager(IPageableCol col, int count)
		{
			// A null collection passes through unchanged.
			if (col == null)
				return col;
			IPager pager = ControlUtils.GetPager(this.ID);
			if (pager != null)
			{
				// With a pager, the pager gets the total count and the collection is cut to its
				// range; for example startIdx 20 and endIdx 30 keep 10 items from index 20.
				pager.Initialize(col.Count);
				col = col.GetRangePC(pager.startIdx, pager.endIdx - pager.startIdx);
			}
			else if (count > 0 && count < col.Count)
			{
				// Without a pager, count caps the list to its first items; 0, as passed by the
				// one-argument overload, or a count not below the size leaves it whole.
				col = col.GetRangePC(0, count);
			}
			return col;
		}

		protected void WriteItem(ListItemType typ, ITemplate tpl, object dataItem, int idx)
		{
			// A null template adds nothing and the index is not used.
			if (tpl != null)
			{
				RepeaterItemExt rItem = new RepeaterItemExt(idx, typ, this);
				// A null data item is replaced by 0, so bindings inside the template see a
				// non-null value.
				if (dataItem == null)
					dataItem = 0;

				rItem.DataItem = dataItem;
				tpl.InstantiateIn(rItem);
				rItem.DataBind();
				this.Controls.Add(rItem);
			}
		}

		/// <summary>
		/// Returns the first template if set, otherwise the second, for example an alternating
		/// template falling back to the item template.
		/// </summary>
		protected ITemplate Coalesce(ITemplate t1, ITemplate t2)
		{
			if (t1 != null)
				return t1;
			return t2;
		}
	}
}
