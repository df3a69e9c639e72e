using System.Web.UI;
using GalviRen;
using System;
using System.Web;

namespace Bet.JellyPot.UI {
	/// <summary>
	/// Daný control vloží do HTTP response specifickou hlavičku
	/// </summary>
	public class HttpHeader : Control {

		/// <summary>
		/// Jméno hlavičky
		/// </summary>
		public string name { get; set; }

		/// <summary>
		/// Hodnota hlavičky
		/// </summary>
		public string value { get; set; }

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			Page.Response.AddHeader(name,value);
		}

		protected override void Render(HtmlTextWriter w) {
		}



	}
}
