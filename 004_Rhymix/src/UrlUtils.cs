using System;
using System.Web;
using GalviRen;


namespace Bet.AppBase.UI
{
	public static class UrlUtils
	{
		public static string AdjustAppPath(string url)
		{
			if (HttpContext.Current != null) {
				return AdjustAppPath(url, HttpContext.Current.Request.ApplicationPath, HttpContext.Current.Request.Path);
			}
			return url;
		}

		/// <summary>
        /// Pokud aktualni URL zacina aplikacni cestou (bez ohledu na velikost pismen),
        /// upravi velikost pismen aplikacni cesty na zacatku url podle aktualni URL.
        /// Jinak je url vracena tak jak je.
        /// </summary>
        /// <param name="url"></param>
		/// <returns></returns>
		[HasTest("T1")]
		public static String AdjustAppPath(String url, String appPath, String currUrl)
		{
			if (currUrl == null || appPath == null || url == null) { return url; }
			var result = url;
			if (Strings.StartsWith_ext(currUrl, appPath, Case.Insenzitive))
			{
				// Takes the application path as cased in the current URL, e.g. appPath "/App" with
				// currUrl "/app/list" gives "/app".
				var appPath2 = Strings.Substring_ext(currUrl, 0, appPath.Length);
				// A case-insensitive match on url's prefix is rewritten to that casing, so
				// "/APP/x" becomes "/app/x".
				result = Strings.ReplacePrefix(url, appPath2, appPath2, Case.Insenzitive);
			}
			return result;
		}

	}
}
