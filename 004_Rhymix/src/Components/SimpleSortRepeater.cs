/*
 * Repeater whose sort order comes from a posted form field and whose row count can be capped by a
 * limiter looked up by ID. EnsureOrder resolves the order once, merging the view-state order with
 * the posted value through SortHeadUtils.CalculateOrder, while assigning order skips the form.
 * CreateItems keeps a data hash in view state and switches limiting on when the hash changes.
 */
using System.Collections;
using System.Web;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI
{
	public class SimpleSortRepeater : SimpleRepeater, ISortHeadSet
	{
		protected bool _wasSet;
		protected bool _wasLoaded;
		protected ISortHeadSet _parentHead;

		public Order order
		{
			get
			{
				EnsureOrder();
				return innerOrder;
			}
			set
			{
				innerOrder = value;
				_wasSet = true;
			}
		}

		/// <summary>
		/// True only if a non-empty posted value was applied.
		/// </summary>
		public bool orderWasSet
		{
			get
			{
				EnsureOrder();
				return _wasLoaded;
			}
		}

		protected Order innerOrder
		{
			get { return (Order) ViewState["order"]; }
			set { ViewState["order"] = value; }
		}

		public string sortID
		{
			get
			{
				// With a parent head, that head's field name is used; otherwise ID "grid" gives
				// "sortgrid".
				if (_parentHead != null)
					return _parentHead.sortID;
				return "sort" + ID;
			}
		}

		public void SetSortHead(ISortHeadSet h)
		{
			_parentHead = h;
		}

		protected string limitHash
		{
			get { return Conv.ToStringN(ViewState["limitHash"]); }
			set { ViewState["limitHash"] = value; }
		}

		protected int GetRowCount(IEnumerable col)
		{
			int i = 0;
			foreach (var d in col)
				++i;
			return i;
		}

		public SimpleSortRepeater()
		{
			_wasSet = false;
			_wasLoaded = false;
		}

		protected void EnsureOrder()
		{
			// Resolves only once per instance; an assigned order or an earlier call skips the
			// form.
			if (_wasSet)
				return;
			if (innerOrder == null)
				innerOrder = new Order();
			var p = Page.Request.Form[sortID];
			if (p != null && p != "")
			{
				innerOrder = SortHeadUtils.CalculateOrder(innerOrder, p);
				_wasLoaded = true;
			}
			_wasSet = true;
		}

		public void EnsureOrder(Order oldOrder)
		{
			var p = Page.Request.Form[sortID];
			if (p != null && p != "")
			{
				innerOrder = SortHeadUtils.CalculateOrder(oldOrder, p);
				_wasLoaded = true;
			}
			else
				innerOrder = oldOrder;
			_wasSet = true;
		}

		protected override int CreateItems(IEnumerable source, int limit)
		{
			var ll = RpLimiter.GetLimiter(ID);
			if (ll != null)
			{
				// Copy a one-pass sequence into a list so it can be counted and then enumerated
				// again.
				if (!(source is ILimitCol) && !(source is ICollection))
				{
					var buf = new ArrayList();
					foreach (var d in source)
						buf.Add(d);
					source = buf;
				}
				var hash = (source is ILimitCol) ? ((ILimitCol) source).limitHash : GetRowCount(source).ToString();
				// Changed data, such as 20 rows and then 25, switches limiting on.
				if (!Strings.Compare(limitHash, hash, Case.Senzitive))
					ll.isLimitative = true;
				limitHash = hash;
			}
			if (ll != null && ll.isLimitative)
				limit = ll.defaultLimit;

			var res = base.CreateItems(source, limit);
			if (ll != null)
				ll.SetCount(res);
			return res;
		}

		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);
			EnsureOrder();
		}

		protected override void Render(System.Web.UI.HtmlTextWriter w)
		{
			// Only a sorter without a parent head renders the hidden sort field.
			if (_parentHead == null)
				w.Write("<input type=\"hidden\" name=\"{0}\" />", sortID);
			base.Render(w);
		}
	}
}
