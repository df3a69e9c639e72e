/*
 * Renders a stylesheet link whose href is the application path plus href, with the JS version
 * number inserted before the extension when one is set.
 */
using System;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.Admin
{
	public class AdminStyleLink : Div
	{
		public string href { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			tag = "link";
			noContent = true;

			if(href != null)
			{
				string type = null;

				type = JsUtils.versionNumber;
				
				string pathResult = Glob.AppPath + href;
				if (type != null)
				{
					string ext = System.IO.Path.GetExtension(pathResult);
					// For example, href /css/admin.css with versionNumber 7 becomes AppPath +
					// /css/admin_7.css; with a null version the path stays unchanged.
					pathResult = Strings.RemoveSuffix(pathResult, ext, Case.Senzitive) + "_" + JsUtils.versionNumber + ext;
				}
				setAtt("href", pathResult);
			}

			setAtt("rel", "stylesheet");
			setAtt("type", "text/css");
		}
	}
}
