/*
 * Renders a flat list of Variable entries as a tree. PopulateDataSource gets the Collection,
 * filters it by the visibility lists, sorts it, may narrow it around the container's current item,
 * and cuts a page. CreateItems then walks the result once, writing group headers and footers as
 * depth rises or falls, separators between siblings and one item per entry. Templates for each
 * depth come from Coalesce. When WriteIds is set, the per-item data gathered in CreateItems is
 * registered as script variables prefixed with the control ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Bet.AppBase.UI;
using Bet.AppBase;
using GalviRen;
using System.Web.Script.Serialization;



namespace Bet.JellyPot.UI
{
public class TreeRepeater : BaseRepeater, IContainerable, ISecureItemsControl {
	/// <summary>
	/// Parallel lists with one entry per written item, in render order: _levels holds its depth,
	/// _stav a constant 2 and _jmena its id. CreateItems fills them, and they are emitted only when
	/// WriteIds is true.
	/// </summary>
	protected List<int> _levels;
	protected List<int> _stav;

    protected bool _writeIds;

	protected List<int> _jmena;


	protected TreeExpandType _expandType;


    #region Definice atributů

    /// <summary>
    /// Item templates for depths 0 to 8. A depth with no template uses the nearest shallower one,
    /// then the base Item.
    /// </summary>
    protected ITemplate _item0,_item1,_item2,_item3,_item4,_item5,_item6,_item7,_item8;
    public ITemplate Item0 { get { return this._item0; } set { this._item0 = value; } }
    public ITemplate Item1 { get { return this._item1; } set { this._item1 = value; } }
    public ITemplate Item2 { get { return this._item2; } set { this._item2 = value; } }
    public ITemplate Item3 { get { return this._item3; } set { this._item3 = value; } }
    public ITemplate Item4 { get { return this._item4; } set { this._item4 = value; } }
    public ITemplate Item5 { get { return this._item5; } set { this._item5 = value; } }
    public ITemplate Item6 { get { return this._item6; } set { this._item6 = value; } }
    public ITemplate Item7 { get { return this._item7; } set { this._item7 = value; } }
    public ITemplate Item8 { get { return this._item8; } set { this._item8 = value; } }

    /// <summary>
    /// The group header for depth i is written before the first child of an item at depth i and is
    /// bound to that item. GroupHeader is the last fallback.
    /// </summary>
    protected ITemplate _groupHeader;
    protected ITemplate _groupHeader0, _groupHeader1, _groupHeader2, _groupHeader3, _groupHeader4, _groupHeader5, _groupHeader6, _groupHeader7, _groupHeader8;
    public ITemplate GroupHeader { get { return _groupHeader; } set { _groupHeader = value; } }
    public ITemplate GroupHeader0 { get { return _groupHeader0; } set { _groupHeader0 = value; } }
    public ITemplate GroupHeader1 { get { return _groupHeader1; } set { _groupHeader1 = value; } }
    public ITemplate GroupHeader2 { get { return _groupHeader2; } set { _groupHeader2 = value; } }
    public ITemplate GroupHeader3 { get { return _groupHeader3; } set { _groupHeader3 = value; } }
    public ITemplate GroupHeader4 { get { return _groupHeader4; } set { _groupHeader4 = value; } }
    public ITemplate GroupHeader5 { get { return _groupHeader5; } set { _groupHeader5 = value; } }
    public ITemplate GroupHeader6 { get { return _groupHeader6; } set { _groupHeader6 = value; } }
    public ITemplate GroupHeader7 { get { return _groupHeader7; } set { _groupHeader7 = value; } }
    public ITemplate GroupHeader8 { get { return _groupHeader8; } set { _groupHeader8 = value; } }

    /// <summary>
    /// The group footer for depth i is written after the last descendant of an item at depth i and
    /// is bound to that item.
    /// </summary>
    protected ITemplate _groupFooter;
    protected ITemplate _groupFooter0, _groupFooter1, _groupFooter2, _groupFooter3, _groupFooter4, _groupFooter5, _groupFooter6, _groupFooter7, _groupFooter8;
    public ITemplate GroupFooter { get { return _groupFooter; } set { _groupFooter = value; } }
    public ITemplate GroupFooter0 { get { return _groupFooter0; } set { _groupFooter0 = value; } }
    public ITemplate GroupFooter1 { get { return _groupFooter1; } set { _groupFooter1 = value; } }
    public ITemplate GroupFooter2 { get { return _groupFooter2; } set { _groupFooter2 = value; } }
    public ITemplate GroupFooter3 { get { return _groupFooter3; } set { _groupFooter3 = value; } }
    public ITemplate GroupFooter4 { get { return _groupFooter4; } set { _groupFooter4 = value; } }
    public ITemplate GroupFooter5 { get { return _groupFooter5; } set { _groupFooter5 = value; } }
    public ITemplate GroupFooter6 { get { return _groupFooter6; } set { _groupFooter6 = value; } }
    public ITemplate GroupFooter7 { get { return _groupFooter7; } set { _groupFooter7 = value; } }
    public ITemplate GroupFooter8 { get { return _groupFooter8; } set { _groupFooter8 = value; } }

	/// <summary>
	/// Separators are looked up one index deeper than the item level, so siblings at depth 0 try
	/// Separator1, then Separator0, then Separator.
	/// </summary>
	protected ITemplate _separator0, _separator1, _separator2, _separator3, _separator4, _separator5, _separator6, _separator7, _separator8;
	public ITemplate Separator0 { get { return _separator0; } set { _separator0 = value; } }
	public ITemplate Separator1 { get { return _separator1; } set { _separator1 = value; } }
	public ITemplate Separator2 { get { return _separator2; } set { _separator2 = value; } }
	public ITemplate Separator3 { get { return _separator3; } set { _separator3 = value; } }
	public ITemplate Separator4 { get { return _separator4; } set { _separator4 = value; } }
	public ITemplate Separator5 { get { return _separator5; } set { _separator5 = value; } }
	public ITemplate Separator6 { get { return _separator6; } set { _separator6 = value; } }
	public ITemplate Separator7 { get { return _separator7; } set { _separator7 = value; } }
	public ITemplate Separator8 { get { return _separator8; } set { _separator8 = value; } }

	#endregion

	#region Atributy

	public TreeExpandType ExpandType { get { return _expandType; } set { _expandType = value; } }

    public bool WriteIds { get { return this._writeIds; } set { this._writeIds = value; } }

    public string itemsVisibleFor { get; set; }
    public string itemsHiddenFor { get; set; }

    #endregion



    #region Konstruktor

    public TreeRepeater() {
        _levels = new List<int>();
        _stav = new List<int>();
        _jmena = new List<int>();
    }

    #endregion



	#region Methods

    /// <summary>
    /// Returns null when neither DataSource nor GetTreeSource gives a collection. Filtering,
    /// sorting, expansion and paging then run in that order, so the pager counts only the entries
    /// left after expansion.
    /// </summary>
    public override object PopulateDataSource() {
        Collection link = (Collection)this.DataSource;
        if (link == null) {
            link = GetTreeSource();
        }
        if (link == null) {
            return null;
        }



        if ((itemsVisibleFor != null && itemsVisibleFor != "") ||
            (itemsHiddenFor != null && itemsHiddenFor != "")) {
            Language lang = LangControlUtils.GetLangForControl(this);
            link = link.ApplySecurity(lang, itemsVisibleFor, itemsHiddenFor);
        }

        link.SortTree(LangControlUtils.GetLangForControl(this), _order);

        // All keeps the whole sorted tree. Without a container variable, -1 is passed as the id.
        if (_expandType == TreeExpandType.Path) {
		    // selekce stromu
            int id = -1;
            Variable var = this.GetContainerVariable(NotFoundMode.ReturnNull);
            if (var != null) {
                id = var.id;
            }
            link = link.GetTreeExpanded(id);
        } else if (_expandType == TreeExpandType.Subset) {
            int id = -1;
            Variable var = this.GetContainerVariable(NotFoundMode.ReturnNull);
            if (var != null) {
                id = var.id;
            }
            // Any exception from GetTreeSubset is swallowed, and the collection stays unnarrowed.
            try {
                link = link.GetTreeSubset(id);
            } catch {
            }
        }

		// The pager is looked up by this control's ID. Startidx 20 and endIdx 30 keep ten entries.
		IPager pg = ControlUtils.GetPager(this.ID);
		if (pg != null)
		{
			pg.Initialize(link.GetTreeCount());
			link = link.GetTreeRange(pg.startIdx, pg.endIdx - pg.startIdx);
		}
        return link;
	}

	/// <summary>
	/// Expects source in depth-first order, with treeInfo.level giving each entry's depth. arr
	/// keeps the last item seen at each depth, which are the open ancestors. With levels 0,1,1,0
	/// (A,B,C,D): A writes the Header; B writes the depth-0 group header bound to A; C writes a
	/// level-1 separator; D writes the depth-0 group footer bound to A, then a level-0 separator.
	/// </summary>
	protected override void CreateItems(System.Collections.IEnumerable source) {
        bool prvni = false;
		int pom = 0;
		int lastlevel = 0;
		
		ArrayList arr = new ArrayList(8);

		Variable headerInfo = null;
		foreach (Variable v in source) {
			int level = v.treeInfo.level;
            if (!prvni) {
				headerInfo = v;
                WriteItem(ListItemType.Header, this.HeaderTemplate, headerInfo, -1);
				prvni = true;
			}

			ArrList.IncreaseLength(arr, level);
			// Depth rose, so open a group for each level passed, bound to the ancestor stored at
			// that level.
			for (int i = lastlevel; i < level; i++) {
                WriteItem(ListItemType.Separator, SelectGroupHeaderTemplate(i), arr[i], -1);
			}
			// Depth fell, so close groups from the deepest down to the new level, in the reverse
			// order of opening.
			for (int i = lastlevel-1; i >= level; i--) {
                WriteItem(ListItemType.Separator, SelectGroupFooterTemplate(i), arr[i], -1);
			}
			
			// No separator is written before the first item or when descending, because a group
			// header takes its place.
			if (level <= lastlevel && pom > 0) {
                WriteItem(ListItemType.Separator, SelectSeparatorTemplate(level));
			}
			
			ArrList.IncreaseLength(arr, level + 1);
			arr[level] = v; //deleni kvuli jednoduchosti atributu pro taglib
			lastlevel = level;


            WriteItem(ListItemType.Item, SelectItemTemplate(level), v, pom++);

			//naplnění trídních dat
            _jmena.Add(v.id);
            _levels.Add(v.treeInfo.level);
            _stav.Add(2);
			
		}
		
		// Close every group still open after the last item.
		for (int i = lastlevel-1; i >= 0; i--) {
            WriteItem(ListItemType.Separator, SelectGroupFooterTemplate(i), arr[i], -1);
		}

		// The footer is bound to the first item, like the header. An empty source writes only
		// NoContentTemplate.
		if (prvni) {
            WriteItem(ListItemType.Footer, this.FooterTemplate, headerInfo, -1);
        }
		if (!prvni) {
            WriteItem(ListItemType.Header, this.NoContentTemplate);
        }

		if (this.WriteIds) {
            JsUtils.RegisterJsVariable(this.ID + "Alevels", _levels.ToArray());
            JsUtils.RegisterJsVariable(this.ID + "Astate", _stav.ToArray());
            JsUtils.RegisterJsVariable(this.ID + "Anames", _jmena.ToArray());
        }

    }


    #region Getter/Setter

    protected ITemplate SelectItemTemplate(int level) {
        return Coalesce(level, this.Item, _item0, _item1, _item2, _item3, _item4, _item5, _item6, _item7, _item8);
    }
    protected ITemplate SelectGroupHeaderTemplate(int level) {
        return Coalesce(level, _groupHeader, _groupHeader0, _groupHeader1, _groupHeader2, _groupHeader3, _groupHeader4, _groupHeader5, _groupHeader6, _groupHeader7, _groupHeader8);
    }
    protected ITemplate SelectGroupFooterTemplate(int level) {
        return Coalesce(level, _groupFooter, _groupFooter0, _groupFooter1, _groupFooter2, _groupFooter3, _groupFooter4, _groupFooter5, _groupFooter6, _groupFooter7, _groupFooter8);
    }
    protected ITemplate SelectSeparatorTemplate(int level) {
        return Coalesce(level + 1, this.Separator, _separator0, _separator1, _separator2, _separator3, _separator4, _separator5, _separator6, _separator7, _separator8);
    }
    /// <summary>
    /// Clamps the level to the last index (8), walks down to 0 and returns the first non-null
    /// template. For example, level 5 with only index 2 set returns index 2, and with none set
    /// returns defaultTpl.
    /// </summary>
    protected ITemplate Coalesce(int level, ITemplate defaultTpl, params ITemplate[] tpls) {
        level = Math.Min(level, tpls.Length - 1);
        for (int i = level; i >= 0; i--) {
            if (tpls[i] != null) {
                return tpls[i];
            }
        }
        return defaultTpl;
    }
    #endregion

    #endregion




    #region Nested Classes

    /// <summary>
    /// All does no narrowing. Path and Subset pass the container item's id to GetTreeExpanded and
    /// GetTreeSubset.
    /// </summary>
    public enum TreeExpandType {
		All,Path,Subset
	}

    #endregion
}}
