/*
 * Moves the page title text from this control's children into a <title> element. At Load the
 * children are rendered to a string kept in HttpContext.Items and then removed. At Render the
 * stored text is written and cleared. With several Title controls, the last one loaded supplies
 * the text and only the first one rendered outputs it.
 */
using System;
using System.Collections.Generic;
using Bet.AppBase.UI;
using System.Web.UI;
using System.Web;
using System.Security;
using GalviRen;

namespace Bet.JellyPot.UI {
    public class Title : Control {
        
        protected override void OnLoad(EventArgs e) {
            string x = AppBase.UI.RenderUtils.RenderContent(this);
            HttpContext.Current.Items[Cx.Title] = x;
            this.Controls.Clear();
        }
        
		protected override void Render(HtmlTextWriter w) {
			if (HttpContext.Current.Items[Cx.Title] != null) {
				w.Write("<title>");
				w.Write(HttpContext.Current.Items[Cx.Title].ToString());
				w.Write("</title>");
				HttpContext.Current.Items.Remove(Cx.Title);
			}
		}        
        
    }


}
