/*
 * A span that acts as a button named by its action number. When enabled, rendering wires onclick
 * to BetJs.Jelly.Admin.BtAction with that number, and on load Click is raised when the posted
 * hButtonAction form value equals it.
 */
using Bet.AppBase.UI;
using GalviRen;
using System;

namespace Bet.JellyPot.Admin
{
	public class AdminSpanButton : Div
	{
		#region props
		public bool enabled { get; set; }
		public int action { get; set; }
		#endregion

		#region constructor
		public AdminSpanButton()
		{
			tag = "span";
			enabled = true;
		}
		#endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			int actionReq = Conv.ToInt(Page.Request.Form["hButtonAction"]);
			// A posted 0 never matches, so a button whose action is 0 never raises Click.
			if (actionReq != 0 && actionReq == action)
			{
				if (Click != null)
				{
					Click(this, new EventArgs());
				}
			}
		}

		protected override void Render(System.Web.UI.HtmlTextWriter w)
		{
			if (enabled)
			{
				// An existing onclick value is put, as written, into the second argument of the
				// BtAction call.
				if (onclick != null)
				{
					onclick = String.Format("BetJs.Jelly.Admin.BtAction({0}, {1});", action, onclick);
				}
				else
				{
					onclick = String.Format("BetJs.Jelly.Admin.BtAction({0});", action);
				}
			}
			else
			{
				// A disabled button gets only the disabled class and no onclick from this method.
				CssUtils.AddClass(this, "disabled");
			}

			base.Render(w);
		}

		public event EventHandler Click;
	}
}
