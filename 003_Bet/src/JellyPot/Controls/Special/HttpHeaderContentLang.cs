using System.Web.UI;
using GalviRen;
using System;
using System.Web;

namespace Bet.JellyPot.UI {
	/// <summary>
	/// Daný control vloží do HTTP response hlavičku content-language
	/// </summary>
	public class HttpHeaderContentLang : Control {

		/// <summary>
		/// Jazyk
		/// </summary>
		public string lang { get; set; }

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if( LangUtils.isAnyLang ) {
				string l = Glob.Lang.name;
				if( lang != null && lang != "") {
					l = lang;
				}
				if( l == "cz")
					l = "cs";
				HttpContext.Current.Response.AddHeader("content-language", l);
			}
		}


		protected override void Render(HtmlTextWriter w) {
		}



	}
}
