/*
 * Represents an iframe element whose attributes are kept through the base element's getAtt and
 * setAtt, so each property reads or writes the attribute of the same name. At render time the src
 * value is passed with the element to HrefUtils, replaced by the resulting full URL, and only then
 * written out by the base render.
 */
namespace Bet.JellyPot.UI
{
	public class IFrame : BaseElem, ILinkControl, ILangContainerable
	{
		public bool preservePath { get; set; }
		public bool preserveLangDir { get; set; }

		public string name { get { return getAtt("name"); } set { this.setAtt("name", value); } }
		public string src { get { return getAtt("src"); } set { this.setAtt("src", value); } }
		public string frameborder { get { return getAtt("frameborder"); } set { this.setAtt("frameborder", value); } }
		public string marginwidth { get { return getAtt("marginwidth"); } set { this.setAtt("marginwidth", value); } }
		public string marginheight { get { return getAtt("marginheight"); } set { this.setAtt("marginheight", value); } }
		public string scrolling { get { return getAtt("scrolling"); } set { this.setAtt("scrolling", value); } }
		public string align { get { return getAtt("align"); } set { this.setAtt("align", value); } }

		public string height { get { return getAtt("height"); } set { this.setAtt("height", value); } }
		public string width { get { return getAtt("width"); } set { this.setAtt("width", value); } }

		public IFrame() : base()
		{
			this._tag = "iframe";
		}

		protected override void Render(System.Web.UI.HtmlTextWriter w)
		{
			Url url = HrefUtils.CalculateHrefEvenEmpty(this, src);
			// src keeps the full URL after rendering, so a later render starts from that value
			// instead of the one first set.
			src = url.fullUrl;
			base.Render(w);
		}
	}
}
