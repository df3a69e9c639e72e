/*
 * Span showing a non-breaking space that, when data-bound inside an indexed repeater, gets a class
 * such as "xamt-sum" for index "amt", plus an optional precision attribute.
 */
using System;

namespace Bet.AppBase.UI
{
	public class SumSelectedCell : Span
	{
		public int? precision { get; set; }

		public SumSelectedCell()
		{
			tag = "span";
			Text = "&nbsp;";
		}

		protected override void OnDataBinding(EventArgs e)
		{
			base.OnDataBinding(e);
			var ix = RpIndexer.GetIndex(this);
			if (ix != null)
			{
				var cls = "x" + ix.indexName + "-sum";
				CssUtils.AddClass(this, cls);
			}
			if (precision != null)
				setAtt("data-precision", precision.ToString());
		}
	}
}
