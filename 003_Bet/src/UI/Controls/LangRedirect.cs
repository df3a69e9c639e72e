/*
 * During load, redirects when the container variable carries a language other than the current
 * one. The target is href, adjusted for application path and language, then recalculated by the
 * URL rewrite module for that language.
 */
using System.Web.UI;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.UI
{
	public class LangRedirect : Control, IContainerable, ILangContainerable, ILinkControl
	{
		public string container { get; set; }
		public string href { get; set; }
		public bool preservePath { get; set; }
		public bool preserveLangDir { get; set; }

		protected override void OnLoad(System.EventArgs e) {
			base.OnLoad(e);

			Variable v = ControlUtils.GetContainerVariable(this, NotFoundMode.ThrowUpFromHighestContainer);
			var lang = LangControlUtils.GetLang(this);

			// No redirect if the variable is null, has no language, or already matches.
			if(v != null && v.lang != Language.Empty && v.lang != lang) {
				Url currUrl = new Url(href);
				Url redUrl = HrefUtils.AdjustAppAndLang(this, currUrl, lang);
				redUrl = UrlRewriteModule.Current.CalculateUrl(lang, redUrl);

				RedirectUtils.Redirect(redUrl.fullUrl);
			}
		}
	}

}
