/*
 * Pager that reads start and end indices from query-string arguments, named "f" and "t" by
 * default, bounded by count, and registers itself with ControlUtils during init.
 */
using System;
using System.Web.UI;
using GalviRen;


namespace Bet.JellyPot.UI
{
	public class QueryPager : Control, INamingContainer, IPager
	{
		public string argFromName { get; set; }
		public string argToName { get; set; }

		public QueryPager() {
			argFromName = "f";
			argToName = "t";
		}

		public void Initialize(int count) {
			var fFrom = Conv.ToInt(Page.Request.QueryString[argFromName], 0);
			// The fallbacks passed here are 0 for the start and count for the end.
			var fTo = Conv.ToInt(Page.Request.QueryString[argToName], count);

			// The start is adjusted first because its result is the lower bound used for the end.
			fFrom = Ints.MoveToInterval(fFrom, 0, count);
			fTo = Ints.MoveToInterval(fTo, fFrom, count);

			startIdx = fFrom;
			endIdx = fTo;
		}

		public int startIdx { get; set; }
		public int endIdx { get; set; }
		public string forRepeater { get; set; }

		protected override void OnInit(EventArgs e) {
			ControlUtils.RegisterPager(this);
		}
	}

}
