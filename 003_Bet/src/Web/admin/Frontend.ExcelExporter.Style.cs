/*
 * Excel style that falls back to the default excel2.xml stylesheet when href is null or empty.
 */
using System.Web.UI.WebControls;
using System.Web.UI;
using GalviRen;
using Bet.AppBase;

using Bet.JellyPot.UI;

namespace Bet.JellyPot.ExcelUI
{
	public class Style : Bet.AppBase.ExcelUI.Style
	{
		protected override void Render(HtmlTextWriter w)
		{
			if (this.href == null || this.href == "")
				this.href = "/admin/appBase/styles/excel2.xml";
				
			base.Render(w);
		}
	}
}
