using System;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI
{
	public class ScrlFix : Div
	{
		public bool withoutLibs { get; set; }

		public bool withoutIni { get; set; }

		public bool vFix { get; set; }
		public bool hFix { get; set; }

		public ScrlFix()
		{
			vFix = true;
			hFix = false;
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (vFix)
			{
				var lo = new HiddenInt();
				lo.ID = "hsScrlV";
				Controls.Add(lo);
			}
			if (hFix)
			{
				var ro = new HiddenInt();
				ro.ID = "hsScrlH";
				Controls.Add(ro);
			}

			if (!withoutIni)
				JsUtils.OnDocumentReady("BetJs.Controls.ScrlIni();");
			if (!withoutLibs)
				JsUtils.RegisterJsLib(JsLibs.Controls.ControlsMain);
		}
	}
}
