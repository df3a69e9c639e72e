using System;
using System.Web;
using GalviRen;
using Bet.AppBase.UI;
using System.Text.RegularExpressions;

namespace Bet.JellyPot
{
    /// <summary>Utility upravující přesměrování s ohledem na aplikaci.</summary>
    public class RedirectUtils
    {
        static Regex reChar = new Regex("[a-zA-Z0-9]", RegexOptions.Compiled);

        /// <summary>Jednotný zápis JsUtils.ForgetAll(); HttpContext.Current.Response.Redirect(adr);</summary>
        /// <history>2012-11-18 vznikla.</history>
        public static void Redirect(string adr)
        {
            // ForgetAll must come first because Redirect ends the response and code after it does
            // not run. Transfer and End below follow the same rule.
            JsUtils.ForgetAll();
            HttpContext.Current.Response.Redirect(adr);
        }

        /// <summary>Směřuje zadaná url na cestu v rámci aplikace?</summary>
        /// <param name="url">URL ve tvaru cesty od kořene serveru</param>
        public static bool IsValidRedirectUrl(string url)
        {
            bool res = IsValidRedirectUrl(Glob.AppPath, url);
            return res;
        }

        [HasTest("T1")]
        private static bool IsValidRedirectUrl(string appPath, string url)
        {
            if (appPath == null) { 
                throw new ArgumentNullException("appPath"); 
            }
            if (url == null) { 
                throw new ArgumentNullException("url"); 
            }

            string basePath = appPath + "/";
            bool isValid = true;
            // The URL must be strictly longer than the base, so the one-character Substring below
            // stays in range. "/app/" itself is rejected.
            isValid = isValid && url.Length > basePath.Length;
            // With appPath "/app", "/app/x" passes, but "/application" fails because the base
            // includes the slash.
            isValid = isValid && Strings.StartsWith_ext(url, basePath, Case.Insenzitive);
            // The first character after the base must be an ASCII letter or digit. This rejects a
            // second slash, a dot or a backslash right after it.
            isValid = isValid && reChar.IsMatch(url.Substring(basePath.Length, 1));
            isValid = isValid && !url.Contains("/./") && !url.Contains("../");
            return isValid;
        }

        /// <summary>
        /// Jednotný zápis JsUtils.ForgetAll(); HttpContext.Current.Server.Transfer(path);
        /// </summary>
        /// <history>2012-11-18 vznikla.</history>
        public static void Transfer(string path)
        {
            JsUtils.ForgetAll();
            HttpContext.Current.Server.Transfer(path);
        }

        /// <summary>
        /// Jednotný zápis JsUtils.ForgetAll(); HttpContext.Current.Response.End();
        /// </summary>
        /// <history>2012-11-18 vznikla.</history>
        public static void End()
        {
            JsUtils.ForgetAll();
            HttpContext.Current.Response.End();
        }
    }
}
