/*
 * Splits a list of count items into pages of itemsCount items and renders page navigation from
 * templates. OnInit registers the pager to get an index and reads the current page from the query
 * key "p" plus that index; Initialize then fixes the page count. CreateChildControls instantiates
 * the prev, page item, separator and next templates into PagerCommonItem containers, which
 * PagerItem and PagerLink read to show the page number and build links.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using GalviRen;


namespace Bet.JellyPot.UI {
[ParseChildren(true)]
public class Pager : Control, INamingContainer, IPager {
	protected int _count;
	protected int _pagerIdx;
	protected int _page;
	protected int _pgCount;
	
	protected ITemplate _tPrev;
	protected ITemplate _tPrevDisabled;
	protected ITemplate _tItem;
	protected ITemplate _tItemSelected;
	protected ITemplate _tSeparator;
	protected ITemplate _tNext;
	protected ITemplate _tNextDisabled;
	protected ITemplate _tEmpty;
	
	/// <summary>
	/// Call after OnInit: SetCount bounds the page that OnInit reads, and an earlier call would
	/// have that page overwritten.
	/// </summary>
	public void Initialize(int count) {
		SetCount(count);
	}
	
		/// <summary>
		/// Index of the first item on the current page; for example, page 2 with 10 items per page
		/// gives 20.
		/// </summary>
		public int startIdx { get { return _page * itemsCount; } }
		/// <summary>
		/// Exclusive end index: page 2 of 25 items gives 30, which is passed to MoveToInterval with
		/// bounds 0 and 25.
		/// </summary>
		public int endIdx { get { int i = (_page + 1) * itemsCount; i = Ints.MoveToInterval(i, 0, _count); return i; } }
		public string forRepeater { get; set; }
		public int itemsCount { get; set; }
	
	public ITemplate prev { get { return _tPrev; } set { _tPrev = value; } }
	public ITemplate prevDisabled { get { return _tPrevDisabled; } set { _tPrevDisabled = value; } }
	public ITemplate next { get { return _tNext; } set { _tNext = value; } }
	public ITemplate nextDisabled { get { return _tNextDisabled; } set { _tNextDisabled = value; } }
	public ITemplate item { get { return _tItem; } set { _tItem = value; } }
	public ITemplate itemSelected { get { return _tItemSelected; } set { _tItemSelected = value; } }
	public ITemplate separator { get { return _tSeparator; } set { _tSeparator = value; } }
	public ITemplate empty { get { return _tEmpty; } set { _tEmpty = value; } }
	public string template { get; set; }
	

	public Pager() {
		itemsCount = 10;
	}

	protected override void OnInit(EventArgs e) {
		_pagerIdx = ControlUtils.RegisterPager(this);
		_page = Conv.ToInt(Page.Request.QueryString["p" + _pagerIdx.ToString()]);
	}

	protected void SetCount(int count) {
		_count = count;
		if(itemsCount < 1)
			itemsCount = 10;
		// Ceiling division: 25 items by 10 give (25 + 9) / 10 = 3 pages. Zero items give 0, which
		// is raised to 1 below.
		_pgCount = (_count + itemsCount - 1) / itemsCount;
		if(_pgCount == 0)
			_pgCount = 1;
		// Bounds the page requested in the query string to 0 .. _pgCount - 1.
		_page = Ints.MoveToInterval(_page, 0, _pgCount - 1);
	}

	/// <summary>
	/// Builds the request's original URL with this pager's page key. Page 0 drops the key, so pager
	/// 1 on page 3 gets p1=3.
	/// </summary>
	internal Url QS(int pageIdx) {
		Url u = Glob.CurrentRequest.originalUrl;
		u.query.Remove("p" + _pagerIdx.ToString());
		if(pageIdx != 0)
			u.query["p" + _pagerIdx.ToString()] = pageIdx.ToString();
		return u;
	}

	internal Url QS(PagerLink.PagerLinkType type) {
		if(type == PagerLink.PagerLinkType.first)
			return QS(0);
		else if(type == PagerLink.PagerLinkType.prev)
			return QS(_page - 1);
		else if(type == PagerLink.PagerLinkType.next)
			return QS(_page + 1);
		else if(type == PagerLink.PagerLinkType.last)
			return QS(_pgCount - 1);

		// The item type has no mapping here and yields the original URL; PagerLink builds item
		// links through QS(int) instead.
		return Glob.CurrentRequest.originalUrl;
	}

	protected override void CreateChildControls() {
		// loading control from template
		if(template != null) {
			// find pager definition
			bool pgr_found = false;
			Control co = Page.LoadControl(template);
			foreach(Control c in co.Controls) {
				if(c is Pager) {
					Pager p = (Pager)c;

					_tEmpty = p._tEmpty;

					_tPrev = p._tPrev;
					_tPrevDisabled = p._tPrevDisabled;
					_tItem = p._tItem;
					_tItemSelected = p._tItemSelected;
					_tSeparator = p._tSeparator;
					_tNext = p._tNext;
					_tNextDisabled = p._tNextDisabled;

					pgr_found = true;
					break;
				}
			}
			
			// chyba
			if(!pgr_found)
				throw new CmsException("Template control for Pager dont include Pager");
		}
		
		// With a single page, only the empty template is rendered.
		if(_pgCount > 1) {
			// On the first page, prevDisabled is used when given; without it, the regular prev
			// template is used.
			if(_page == 0 && prevDisabled != null) {
				// Index -1 marks containers that are not page numbers.
				PagerCommonItem p = new PagerCommonItem(this, -1);
				prevDisabled.InstantiateIn(p);
				Controls.Add(p);
			} else if(prev != null) {
				PagerCommonItem p = new PagerCommonItem(this, -1);
				prev.InstantiateIn(p);
				Controls.Add(p);
			}
			
			for(int i = 0; i < _pgCount; ++i) {
				if(i > 0 && separator != null) {
					PagerCommonItem p = new PagerCommonItem(this, -1);
					separator.InstantiateIn(p);
					Controls.Add(p);
				}
				
				if(i == _page && itemSelected != null) {
					PagerCommonItem p = new PagerCommonItem(this, i);
					itemSelected.InstantiateIn(p);
					Controls.Add(p);
				} else if(item != null) {
					PagerCommonItem p = new PagerCommonItem(this, i);
					item.InstantiateIn(p);
					Controls.Add(p);
				}
			}
			
			if(_page >= _pgCount - 1 && nextDisabled != null) {
				PagerCommonItem p = new PagerCommonItem(this, -1);
				nextDisabled.InstantiateIn(p);
				Controls.Add(p);
			} else if(next != null) {
				PagerCommonItem p = new PagerCommonItem(this, -1);
				next.InstantiateIn(p);
				Controls.Add(p);
			}
		} else if(empty != null) {
			PagerCommonItem p = new PagerCommonItem(this, -1);
			empty.InstantiateIn(p);
			Controls.Add(p);
		}
	}
}

public class PagerCommonItem : Control, Bet.AppBase.UI.IDataContainer, INamingContainer {
	protected int _idx;
	protected Pager _pager;
	
	public int ItemIndex { get { return _idx; } }
	public Pager parentPager { get { return _pager; } }
	
	public PagerCommonItem(Pager pager, int idx) {
		_pager = pager;
		_idx = idx;
	}

	/// <summary>
	/// Always reports Header and a null DataItem, since the container carries only the pager and an
	/// index.
	/// </summary>
	public System.Web.UI.WebControls.ListItemType ItemType { get {return System.Web.UI.WebControls.ListItemType.Header; } }
	public object DataItem { get {return null; } }
}

public class PagerItem : BaseElem {
	protected string _text;

	public PagerItem() {
		_defaultTag = "span";
	}

	protected override void OnPreRender(EventArgs e) {
		PagerCommonItem pci = (PagerCommonItem)Bet.AppBase.UI.ControlUtils.DataContainer(this);
		if(pci == null)
			throw new CmsException("PagerItem must be placed into Pager Control.");
		
		// Page numbers are shown one-based, so index 0 renders as 1.
		_text = (pci.ItemIndex + 1).ToString();
		base.OnPreRender(e);
	}

	protected override void RenderContents(HtmlTextWriter w) {
		w.Write(_text);
	}
}

public class PagerLink : BaseElem {
	public enum PagerLinkType { item, first, prev, next, last }

	protected PagerLinkType _type;
	public PagerLinkType type { get { return _type; } set { _type = value; } }
	
	protected override void OnPreRender(EventArgs e) {
		PagerCommonItem pci = (PagerCommonItem)Bet.AppBase.UI.ControlUtils.DataContainer(this);
		if(pci == null)
			throw new CmsException("PagerItem must be placed into Pager Control.");
		
		string url = "";
		
		// Page entries link to their own index. Other types go through QS(type); for example, prev
		// on _page 4 links to page index 3.
		if(type == PagerLinkType.item) {
			url = pci.parentPager.QS(pci.ItemIndex).fullUrl;
		} else {
			url = pci.parentPager.QS(type).fullUrl;
		}
		
		setAtt("href", url);
		_tag = "a";

		base.OnPreRender(e);
	}
}

}
