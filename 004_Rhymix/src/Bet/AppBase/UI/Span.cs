/*
 * A Div that defaults to a span tag. When it has child controls it renders them; otherwise it
 * writes Text, kept in view state, as is.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Bet.AppBase.UI {
	[ToolboxData("<{0}:span runat=\"server\" writeID=\"false\" text=\"\"/>")]
	public class Span : Div {
		public Span() {
			_defaultTag = "span";
			this.tag = "";
		}
		public virtual string Text {
			get { return (string)ViewState["text"]; }
			set { ViewState["text"] = value; }
		}
		protected override void RenderContents(HtmlTextWriter w) {
			if(Controls.Count > 0) {
				base.RenderContents(w);
			} else {
				// Text is written without HTML encoding.
				w.Write(Text);
			}
		}
	}
}
