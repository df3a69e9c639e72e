/*
 * Forces each request onto the host that matches its section: admin paths and non-English pages
 * belong on one host, and English pages belong on another. ParseUrl and ParseAdminUrl take the
 * base module's parse result and change its server. If the server changed, they send a permanent
 * 301 redirect to the rebuilt URL and end the response. MakeUrl applies the same language-to-host
 * choice when links are generated.
 */
using Bet.AppBase;
using Bet.JpTest;
using GalviRen;
using System.Web;

namespace ZenmeTia.SeoModules {
	/// <summary>
	/// PŘÍKLAD modifikace stránky na straně serveru.
	/// </summary>
	public class SeoModule : Bet.JellyPot.ExtLessUrlRewriteModule {
		protected override Bet.JellyPot.UrlRewriteModule GetCurrentModule() {
			return this;
		}

		protected override Bet.JellyPot.RewriteInfo ParseUrl(Bet.JellyPot.Url url) {
			var modu = base.ParseUrl(url);
			var url2 = modu.url;
			bool redirect = false;

			// The admin test runs first, so an admin path under the English language directory
			// still goes to the admin host. The path prefix is matched case-insensitively.
			if (Strings.StartsWith_ext(url2.pathWithoutApp, "/admin/", Case.Insenzitive) && url2.server != "jp7xml.example") {
				url2.server = "jp7xml.example";
				redirect = true;
			}
			else if (url2.langDir == "en" && url2.server != "jp7en.example") {
				url2.server = "jp7en.example";
				redirect = true;
			}
			else if (url2.langDir != "en" && url2.server == "jp7en.example") {
				url2.server = "jp7xml.example";
				redirect = true;
			}

			// A 301 is permanent, so browsers may cache it. Ending the response stops further
			// request processing, so the parsed result is only returned when no redirect was
			// needed.
			if (redirect) {
				HttpContext.Current.Response.RedirectLocation = url2.fullUrlWithServer;
				HttpContext.Current.Response.StatusCode = 301;
				HttpContext.Current.Response.End();
			}

			return modu;
		}
		
		protected override Bet.JellyPot.RewriteInfo ParseAdminUrl(Bet.JellyPot.Url url, Bet.JellyPot.Language lang) {
			var modu = base.ParseAdminUrl(url, lang);

			bool redirect = false;
			// This tests the incoming URL's server but edits the URL inside the parse result,
			// which is what the redirect is built from.
			if (url.server != "jp7xml.example") {
				modu.url.server = "jp7xml.example";
				redirect = true;
			}

			if (redirect) {
				HttpContext.Current.Response.RedirectLocation = modu.url.fullUrlWithServer;
				HttpContext.Current.Response.StatusCode = 301;
				HttpContext.Current.Response.End();
			}
			return modu;
		}

		protected override Bet.JellyPot.Url MakeUrl(Bet.JellyPot.Language lang, Bet.JellyPot.Url siteUrl, Bet.JellyPot.Variable[] vars) {
			var resUrl = base.MakeUrl(lang, siteUrl, vars);
			
			// This is the same mapping ParseUrl enforces: English goes to the English host, and
			// every other language goes to the main host.
			if (lang.name == "en") {
				resUrl.server = "jp7en.example";
			} else {
				resUrl.server = "jp7xml.example";
			}
			return resUrl;
		}
	}
}
