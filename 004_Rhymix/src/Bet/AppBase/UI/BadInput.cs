/*
 * A paragraph element with class badInputMsg that shows a text from TxtUtils, with the constant as
 * fallback. It hides itself on every load, so other code must make it visible after that.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI {
	public class BadInput : Span {
		const string badInputMsg = "Červeně označená pole jsou chybně vyplněna. Umístěním myši nad tato pole se zobrazí nápověda.";

		public BadInput() {
			Text = TxtUtils.AppBaseText("AppBase/Validation/BadInput", badInputMsg);
			tag = "p";
			CssClass = "badInputMsg";
		}

		public void SetDefatultText() {
			Text = TxtUtils.AppBaseText("AppBase/Validation/BadInput", badInputMsg);
		}

		protected override void OnLoad(EventArgs e) {
			Visible = false;
		}
	}
}
