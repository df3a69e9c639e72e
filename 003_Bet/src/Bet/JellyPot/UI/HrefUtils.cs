/*
 * Builds link URLs adjusted for application path, language and URL rewriting. It also tests
 * whether a link or variable corresponds to the current request. Link controls supply the
 * preservePath and preserveLangDir flags, and LangControlUtils supplies their language.
 */
using GalviRen;
using Bet.AppBase;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI
{
	public static class HrefUtils
	{
        public enum IncludeVariableMode { 
            IncludeIfExists, 
            Allways, 
            Never, 
            True,
            False  
        }

        public static Url AdjustAppAndLang(ILinkControl c, Url url)
        {
            return AdjustAppAndLang(c, url, Language.Empty);
        }

        public static Url AdjustAppAndLang(ILinkControl c, Url url, Language lang)
        {
            //dopareni app path a language podle definice
            if (url.isAbsolutePath)
            {
                if (!c.preservePath) url.appPath = Glob.AppPath;
                if (!c.preserveLangDir)
                {
                    if (lang == Language.Empty) lang = LangControlUtils.GetLang(c);
                    url = url.GetTranslation(lang);
                }
            }
            return url;
        }

        public static Url CalculateHrefEvenEmpty(ILinkControl c, string href)
        {
            if (href == null) href = "";
            // Null and empty both mean the current request's original URL.
            if (href == "") href = Glob.CurrentRequest.originalUrl.fullUrl;
            Url result = CalculateHref(c, href);
            return result;
        }

		private static Url CalculateHref(ILinkControl c, string href) {
			if (href == null) href = "";
			// An empty href yields an empty Url without language or rewrite processing.
			if (href == "") return new Url(href);
			Url url = new Url(href);

			Language lang = LangControlUtils.GetLang(c);

            url = AdjustAppAndLang(c, url, lang);

			url = UrlRewriteModule.Current.CalculateUrl(lang, url);

			return url;
		}
		
		#region IsHrefActive, IsVariableActive

		public static bool IsHrefActive(Url siteUrl) {
			// The link is made absolute against the request URL and translated into the request
			// language. Then the paths without the app part are compared case-insensitively.
			Url tmp = siteUrl.Absolutize(Glob.CurrentRequest.url);
			Url tmp_t = tmp.GetTranslation(Glob.CurrentRequest.Lang);
			bool result = Strings.Compare(tmp_t.pathWithoutApp, Glob.CurrentRequest.url.pathWithoutApp, Case.Insenzitive);
			return result;
		}

		public static bool IsGroupHrefActive(Url siteUrl) {
			Url tmp = siteUrl.Absolutize(Glob.CurrentRequest.url);
			// Both sides are translated into the default language, so the page-map descendant test
			// compares language-neutral paths.
			Url tmp_t = tmp.GetTranslation(LangUtils.DefaultLang);
			Url reqUrl = Glob.CurrentRequest.url.GetTranslation(LangUtils.DefaultLang);
			bool result = PageMapConfig.IsDescentant(reqUrl.pathWithoutApp, tmp_t.pathWithoutApp, null);

			return result;
		}

		public static bool IsGroupHrefActiveByVirtualGroup(string pageGroup) {
			Url reqUrl = Glob.CurrentRequest.url.GetTranslation(LangUtils.DefaultLang);
			bool result = PageMapConfig.IsDescentant(reqUrl.pathWithoutApp, null, pageGroup);

			return result;
		}

		public static bool IsVariableActive(Variable v) {
			bool result = false;
			Variable mainVar = Glob.CurrentRequest.mainVariable;
			// With no main variable the result is false.
			if (mainVar != null) result = Strings.Compare(mainVar.name, v.name, Case.Insenzitive);

			return result;
		}

		public static bool IsVariableGroupActive(Variable v) {
			bool result = false;
			Variable mainVar = Glob.CurrentRequest.mainVariable;
			// A plain string prefix test: a main variable "ShopItem" counts as active for "Shop".
			if (mainVar != null) result = Strings.StartsWith_ext(mainVar.name, v.name, Case.Insenzitive);

			return result;
		}

		#endregion
	}

}
