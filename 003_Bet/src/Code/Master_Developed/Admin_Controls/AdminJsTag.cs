/*
 * Script tags for admin pages. Both register the lang and adminLang JS variables after the base
 * JsTag load, and only AdminJsTag also registers the admin and image collection libraries and
 * writes widths through MainResizeHelper.
 */
using System;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin
{
	public class AdminJsTag : JsTag
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			JsUtils.RegisterJsVariable("lang", Glob.Lang.name);
			JsUtils.RegisterJsVariable("adminLang", Glob.AdminLang);

			JsJellyLib.AdminLib.Register();
			JsJellyLib.ImgCollection.Register();

			MainResizeHelper.AjdustAndWriteWidths();
		}
	}

	public class AdminJsTagDialog : JsTag
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			JsUtils.RegisterJsVariable("lang", Glob.Lang.name);
			JsUtils.RegisterJsVariable("adminLang", Glob.AdminLang);
		}
	}
}
