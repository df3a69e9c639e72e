/*
 * Button whose caption comes from textValue or textNode. The text node is checked against the
 * languages on load, and Text is set just before rendering.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Bet.JellyPot.UI {
	public class BtInput : Button {

		public string textValue { get; set; }
		public string textNode { get; set; }

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			TextControlUtils.CheckTextNodeVsLanguages(this, textNode);
		}

		protected override void Render(System.Web.UI.HtmlTextWriter w) {
			string text = TextControlUtils.GetText(this, textValue, textNode);
			Text = text;
			base.Render(w);
		}
	}
}
