/*
 * Collects error messages and renders them as a single paragraph joined by <br />. Any existing
 * Text is placed first. Nothing is rendered when no error was added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI {
	public class BadInputMsg : Span {
		protected List<string> alErrs;

		public void AddErr(string msg) {
			if(alErrs == null) alErrs = new List<string>();
			alErrs.Add(msg);
		}
		/// <summary>
		/// Formats with string.Format before storing, so the placeholders in msg must match args.
		/// </summary>
		public void AddErr(string msg, params object[] args) {
			AddErr(string.Format(msg, args));
		}
		public bool IsErrs {
			get { return alErrs != null && alErrs.Count > 0; }
		}

		public BadInputMsg() {
			tag = "p";
			CssClass = "badInputMsg";
		}
		protected override void Render(HtmlTextWriter w) {
			// Rendering is skipped entirely when the list is empty or was never created, even if
			// Text is set.
			if(alErrs != null && alErrs.Count > 0) {
				if(Text != null && Text != ""){
					alErrs.Insert(0, this.Text);
				}
				Text = Strings.Join("<br />", alErrs.ToArray());
				base.Render(w);
			}
		}
	}
}
