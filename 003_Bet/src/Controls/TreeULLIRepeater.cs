/*
 * Renders a tree of Variables as nested ul/li markup. PopulateDataSource builds the list from
 * DataSource or the tree source, then filters, sorts, optionally narrows it around the container
 * variable, and pages it. CreateItems walks the result in order, using each item's treeInfo.level
 * to emit opening and closing ul/li literals between item templates. The template is chosen per
 * depth from Item0–Item8, and a CSS class is chosen by the item's relation to the request's main
 * variable.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using GalviRen;

namespace Bet.JellyPot.UI
{
	public class TreeULLIRepeater : BaseRepeater, IContainerable
	{
		public TreeExpandType ExpandType { get; set; }
		/// <summary>
		/// These visibility filters go to ApplySecurity only when at least one of them is
		/// non-empty.
		/// </summary>
		public string itemsVisibleFor { get; set; }
		public string itemsHiddenFor { get; set; }

		/// <summary>
		/// activeClass marks ancestors of the main variable, activeClassForCurrent marks the main
		/// variable itself, and activeClassForChildren marks its descendants; the later ones
		/// override activeClass.
		/// </summary>
		public string activeClass { get; set; }
		public string activeClassForCurrent { get; set; }
		public string activeClassForChildren { get; set; }

		#region Templates

		/// <summary>
		/// Per-depth templates resolved by Coalesce; a missing depth falls back to the nearest
		/// shallower one, then to Item.
		/// </summary>
		public ITemplate Item0 { get { return _item0; } set { _item0 = value; } }
		public ITemplate Item1 { get { return _item1; } set { _item1 = value; } }
		public ITemplate Item2 { get { return _item2; } set { _item2 = value; } }
		public ITemplate Item3 { get { return _item3; } set { _item3 = value; } }
		public ITemplate Item4 { get { return _item4; } set { _item4 = value; } }
		public ITemplate Item5 { get { return _item5; } set { _item5 = value; } }
		public ITemplate Item6 { get { return _item6; } set { _item6 = value; } }
		public ITemplate Item7 { get { return _item7; } set { _item7 = value; } }
		public ITemplate Item8 { get { return _item8; } set { _item8 = value; } }
		
		protected ITemplate _item0;
		protected ITemplate _item1;
		protected ITemplate _item2;
		protected ITemplate _item3;
		protected ITemplate _item4;
		protected ITemplate _item5;
		protected ITemplate _item6;
		protected ITemplate _item7;
		protected ITemplate _item8;

		#endregion

		public TreeULLIRepeater()
		{
		}

		#region Nastavení nového zdroje dat
		public override object PopulateDataSource()
		{
			// DataSource must be null or a Collection; null falls back to GetTreeSource.
			Collection rootColl = (Collection)this.DataSource;
			if (rootColl == null)
			{
				rootColl = GetTreeSource();
			}
			if (rootColl == null) return null;

			if (itemsVisibleFor != null && itemsVisibleFor != "" ||
				itemsHiddenFor != null && itemsHiddenFor != "")
			{
				Language lang = LangControlUtils.GetLangForControl(this);
				rootColl = rootColl.ApplySecurity(lang, itemsVisibleFor, itemsHiddenFor);
			}

			// Sorting happens before expansion and paging, so the pager slices the sorted order.
			rootColl.SortTree(LangControlUtils.GetLangForControl(this), this._order);
			if (this.ExpandType == TreeExpandType.Path)
			{
				// Stays -1 when no container variable is found, because FakeNull yields null
				// instead of throwing.
				int mainVarId = -1;
				Variable mainVar = ControlUtils.GetContainerVariable(this, NotFoundMode.FakeNull);
				if (mainVar != null) mainVarId = mainVar.id;
				rootColl = rootColl.GetTreeExpanded(mainVarId);
			}
			else if (this.ExpandType == TreeExpandType.Subset)
			{
				int mainVarId = -1;
				Variable mainVar = ControlUtils.GetContainerVariable(this, NotFoundMode.FakeNull);
				if (mainVar != null) mainVarId = mainVar.id;
				// If GetTreeSubset throws, rootColl keeps the full sorted tree.
				try
				{
					rootColl = rootColl.GetTreeSubset(mainVarId);
				}
				catch 
				{
					// když je to něco co se neselektuje (soubory)
				}
			}

			IPager pager = ControlUtils.GetPager(this.ID);
			if(pager != null)
			{
				// The pager counts the whole tree, then a window is cut; startIdx 10 and endIdx 20
				// keep 10 items starting at index 10.
				pager.Initialize(rootColl.GetTreeCount());
				rootColl = rootColl.GetTreeRange(pager.startIdx, pager.endIdx - pager.startIdx);
			}
			return rootColl;
		}
		#endregion

		protected override void CreateItems(IEnumerable source)
		{
			string sDel = "\r\n";
			// Each item's level is compared with currInsertLevel, starting at -1. For levels
			// 0,1,1,0 the output is ul li A ul li B /li li C /li /ul /li li D /li /ul.
			bool first = false;
			int itemNum = 0;
			int currInsertLevel = -1;

			ArrayList levels = new ArrayList(8);

			Variable firstVar = null;

			Variable mainVarContainer = this.GetMainContainerVar();

			foreach (Variable itemT in source)
			{
				int level = itemT.treeInfo.level;
				if (!first)
				{
					// The header and footer get the first item as their data, with index -1.
					firstVar = itemT;
					this.WriteItem(ListItemType.Header, this.HeaderTemplate, firstVar, -1);
					first = true;
				}

				string sClass = null;
				if (mainVarContainer != null)
				{
					// Classes are assigned only when the main variable has a parents array.
					if (mainVarContainer.treeInfo.parents != null)
					{
						if (this.activeClass != null)
						{
							if (Arr.Contains(mainVarContainer.treeInfo.parents, itemT.id)) sClass = this.activeClass;
						}

						if (this.activeClassForCurrent != null && mainVarContainer.id == itemT.id) sClass = this.activeClassForCurrent;
						else if (this.activeClassForChildren != null)
						{
							if(Arr.Contains(itemT.treeInfo.parents, mainVarContainer.id)) sClass= this.activeClassForChildren;
						}
					}
				}

				// The leading space lets it sit straight inside the li tag; null leaves the tag
				// bare.
				if (sClass != null) sClass = " class=\"" + sClass + "\"";

				// A jump of several levels opens one ul/li pair per level, each with the same
				// class.
				for (int i = currInsertLevel; i < level; i++) 
				{
					this.WriteText("<ul><li{0}>{1}", sClass, sDel);
				}
				

				for (int i = currInsertLevel - 1; i >= level; i--)
				{
					this.WriteText("</li></ul>{0}", sDel);
				}

				// A sibling, or an item that returns to a shallower level, closes the previous li
				// and opens a new one.
				if (level <= currInsertLevel && itemNum > 0)
				{
					this.WriteText("</li>{1}<li{0}>", sClass, sDel);
				}

				ArrList.IncreaseLength(levels, level + 1);
				levels[level] = itemT;

				currInsertLevel = level;

				this.WriteItem(ListItemType.Item, this.SelectItemTemplate(level), itemT, itemNum++);
			}

			// Closes currInsertLevel + 1 nested lists; after a last item at level 2, that is
			// three.
			for (int i = currInsertLevel - 1; i >= -1; i-- ) 
			{
				this.WriteText("</li></ul>");
			}
			if(first) this.WriteItem(ListItemType.Footer, this.FooterTemplate, firstVar, -1);
			// An empty source writes no list markup, only NoContentTemplate.
			if(!first) this.WriteItem(ListItemType.Header, this.NoContentTemplate);
		}

		protected void WriteText(string s, params object[] args)
		{
			WriteText(string.Format(s, args));
		}

		protected void WriteText(string s)
		{
			// Markup becomes literal controls appended to Controls in call order.
			LiteralControl dynContent = new LiteralControl(s);
			this.Controls.Add(dynContent);
		}

		protected ITemplate SelectItemTemplate(int level)
		{
			return this.Coalesce(level, this.Item,
				this._item0, this._item1, this._item2, this._item3, this._item4,
				this._item5, this._item6, this._item7, this._item8
			);
		}

		protected Variable GetMainContainerVar()
		{
			// Returns null when the request has no main variable or its id is -1.
			Variable mainVar = Glob.CurrentRequest.mainVariable;
			if (mainVar == null || mainVar.id == -1) return null;

			if (DataSource is Collection)
			{
				// Prefers the instance with the same id from the DataSource collection, so its
				// treeInfo is the one compared in CreateItems.
				foreach (Variable v in (Collection)DataSource)
				{
					if (v.id == mainVar.id) return v;
				}
			}
			return mainVar;
		}

		protected ITemplate Coalesce(int level, ITemplate defaultTpl, params ITemplate[] tpls)
		{
			// Level is capped at the last template; at level 5 with only Item1 and Item3 set,
			// Item3 is returned, and with none set, Item is returned.
			level = Math.Min(level, tpls.Length - 1);
			for (int i = level; i >= 0; i--)
			{
				if (tpls[i] != null) return tpls[i];
			}
			return defaultTpl;
		}

		/// <summary>
		/// All leaves the tree unnarrowed, Path uses GetTreeExpanded and Subset uses GetTreeSubset
		/// in PopulateDataSource.
		/// </summary>
		public enum TreeExpandType
		{
			[EnumDesc("Všechny položky")]
			All,
			[EnumDesc("Pouze položky jenž opisují cestu nalezenou ve vlastnosti MainVar")]
			Path,
			[EnumDesc("Pouze potomky nalezené ve vlastnosti MainVar")]
			Subset
		}
	}
}
