/*
 * Renders the title of the control's language as span text, and nothing when the language is empty
 * or has no definition.
 */
using System;
using System.Web;
using System.Web.UI;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI
{
	public class LangTitle : Span
	{
		protected override void Render(HtmlTextWriter w) {
			Language l = LangControlUtils.GetLangForControl(this) ;
			if (l == Language.Empty) return;
			LangDefinition ld = LangUtils.GetLangDefinition(l.name);
			if (ld == null) return;
			this.Text = ld.title; 
			base.Render(w);
		}

       
	}



}
