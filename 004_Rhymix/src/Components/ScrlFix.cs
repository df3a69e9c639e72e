/*
 * Div that, before rendering, adds hidden integer fields hsScrlV and hsScrlH for the enabled axes,
 * and registers a client init call and script library unless either is suppressed.
 */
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

		/// <summary>
		/// By default only the vertical field is added.
		/// </summary>
		public ScrlFix()
		{
			vFix = true;
			hFix = false;
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (vFix)
			{
				var hScrlV = new HiddenInt();
				hScrlV.ID = "hsScrlV";
				Controls.Add(hScrlV);
			}
			if (hFix)
			{
				var hScrlH = new HiddenInt();
				hScrlH.ID = "hsScrlH";
				Controls.Add(hScrlH);
			}

			if (!withoutIni)
				JsUtils.OnDocumentReady("BetJs.Controls.ScrlIni();");
			if (!withoutLibs)
				JsUtils.RegisterJsLib(JsLibs.Controls.ControlsMain);
		}
	}
}
