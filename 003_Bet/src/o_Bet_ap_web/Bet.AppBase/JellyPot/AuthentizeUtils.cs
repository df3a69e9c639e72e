/*
 * Issues and checks the signed-in user cookie for the web app, so a user ID survives across
 * requests without server-side session state. SaveAuthCookie writes an 8-digit user ID, a 10-digit
 * count of seconds since 1990 and an optional "p" permanent marker, puts a hash in front, and
 * seals the whole value with MachineKey. ManageAuthCookie runs ParseAuthCookie on each request,
 * then removes the cookie if it is bad or expired, or re-issues it if it is due for refresh. The
 * hash is tied to request details such as user agent, client address and server, so a cookie
 * copied to another client or host fails the check.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using Bet.Xml;
using GalviRen;
using Bet.AppBase.UI;
namespace Bet.JellyPot
{
	internal static class AuthentizeUtils
	{
        /// <summary>
        /// None means no cookie was sent. BadData covers undecryptable, wrongly hashed and expired
        /// cookies alike. Old and OldPermanent mean the cookie is still valid but should be
        /// rewritten with a fresh time.
        /// </summary>
        private enum CookieStatus
        {
            None, BadData, Old, OldPermanent, Ok
        }

		#region vlastnosti login
		private static DateTime dateBase = new DateTime(1990, 1, 1);
		/// <summary>
		/// Refresh window in minutes, with 10 passed to Conv.ToInt as the fallback. A cookie
		/// younger than this is accepted as it stands.
		/// </summary>
		private static TimeSpan expD1
		{
			get
			{
                int n = Conv.ToInt(RuntimeConfig.Current.GetNodeValue("/Settings/Admin/@loginRefreshInterval"), 10);
				return TimeSpan.FromMinutes(n);
			}
		}
		/// <summary>
		/// Grace period in minutes added after the refresh window, with 15 as the fallback. Within
		/// expD1 + expD2 the cookie is still accepted but re-issued.
		/// </summary>
		private static TimeSpan expD2
		{
			get
			{
                int n = Conv.ToInt(RuntimeConfig.Current.GetNodeValue("/Settings/Admin/@loginDuration"), 15);
				return TimeSpan.FromMinutes(n);
			}
		}
        private static bool acceptPermantentLogin
        {
            get
            {
                bool b = Conv.ToBool(RuntimeConfig.Current.GetNodeValue("/Settings/Admin/@loginAcceptPermanent"));
                return b;
            }
        }
        private static TimeSpan permanentLoginDuration
        {
            get
            {
                return TimeSpan.FromDays(366);
            }
        }
        /// <summary>
        /// When set, the client address is left out of the hash, so a user whose IP changes keeps
        /// the session.
        /// </summary>
        private static bool omitClientIP
        {
            get
            {
                bool b = Conv.ToBool(RuntimeConfig.Current.GetNodeValue("/Settings/Authentication/@omitClientIP"));
                return b;
            }
        }
		#endregion
		#region Cookie auth functions

        private static bool cipher = true;
        private static bool enableLog = false;
        /// <summary>
        /// Matches an IPv4 address followed by a :port, so AdjustXForward can drop the port.
        /// Addresses with no port do not match and stay as they are.
        /// </summary>
        private static Regex reIP4 = new Regex(@"\b(?<ip>([0-9]{1,3}\.){3}[0-9]{1,3})(?<port>:[0-9]+)\b", RegexOptions.Compiled);

        private static void WriteCookieLog(string msg)
        {
        }
        private static void WriteCookieLog(string msg, params object[] args)
        {
        }

        /// <summary>
        /// The cookie name is the purpose string, so Unprotect only accepts data protected for this
        /// same purpose. Tampered input makes Unprotect throw, and ParseAuthCookie catches that.
        /// </summary>
        private static string ProtectCookieValue(string value)
        {
            byte[] data = MachineKey.Protect(Encoding.UTF8.GetBytes(value), CookName);
            return HttpServerUtility.UrlTokenEncode(data);
        }

        private static string UnprotectCookieValue(string value)
        {
            byte[] data = MachineKey.Unprotect(HttpServerUtility.UrlTokenDecode(value), CookName);
            return Encoding.UTF8.GetString(data);
        }

        private static string CookName
        {
            get
            {
                return "jellyAuth";
            }
        }
        /// <summary>
        /// Vraci ID uzivatele z cookie nebo 0.
        /// Obstarava taky prepis periodicky cookie.
        /// </summary>
        /// <returns></returns>
        internal static int ManageAuthCookie()
        {
            int userID = 0;
            DateTime createTime = dateBase;
            // If the cookie is missing, bad or expired, userID stays 0, which callers treat as
            // anonymous.
            CookieStatus stat = ParseAuthCookie(out userID, out createTime);
            if (stat == CookieStatus.BadData)
            {
                RemoveAuthCookie();
            }
            else if (stat == CookieStatus.Old)
            {
                // Re-saving resets the creation time, so an active user's cookie keeps sliding
                // forward.
                SaveAuthCookie(userID, false);
            }
            else if (stat == CookieStatus.OldPermanent)
            {
                SaveAuthCookie(userID, true);
            }
            return userID;
        }
        /// <summary>
        /// Ulozi cookie do prohlizece
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="asPermanent"></param>
        internal static void SaveAuthCookie(int userID, bool asPermanent)
        {
            TimeSpan createTime = DateTime.Now - dateBase;

            // For example, user 42 saved 1,000,000,000 seconds after 1990 as permanent gives
            // "000000421000000000p". ParseAuthCookie relies on these fixed widths.
            string value = string.Format("{0:00000000}{1:0000000000}", userID, createTime.TotalSeconds);
            if (asPermanent)
                value += "p";
            string hash = CalcCookieHash(value, HttpContext.Current);
            HttpCookie cookAuthentize = new HttpCookie(CookName);
            // RemoveAuthCookie must use this same path, or the browser would keep the original
            // cookie.
            cookAuthentize.Path = Glob.AppPath + "/";
            if (cipher)
            {
                cookAuthentize.Value = ProtectCookieValue(hash + value);
            }
            else
            {
                cookAuthentize.Value = hash + value;
            }

            bool isPersistentCookie = false;
            if (isPersistentCookie)
                cookAuthentize.Expires = DateTime.Now + AuthentizeUtils.expD1 + AuthentizeUtils.expD2;
            // A cookie without Expires is a session cookie and is dropped when the browser closes.
            if (asPermanent)
                cookAuthentize.Expires = DateTime.Now + AuthentizeUtils.permanentLoginDuration;
            HttpContext.Current.Response.Cookies.Add(cookAuthentize);
        }
        /// <summary>
        /// Vymaze cookie z prohlizece
        /// </summary>
        internal static void RemoveAuthCookie()
        {
            HttpCookie cookAuthentize = new HttpCookie(CookName);
            cookAuthentize.Path = Glob.AppPath + "/";
            // A past expiry date makes the browser delete the cookie.
            cookAuthentize.Expires = DateTime.Now - TimeSpan.FromDays(360);
            cookAuthentize.Value = "";
            HttpContext.Current.Response.Cookies.Add(cookAuthentize);
        }

        /// <summary>
        /// Vraci hodnotu UserID z coookie
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="createTime"></param>
        /// <returns></returns>
        private static CookieStatus ParseAuthCookie(out int userID, out DateTime createTime)
        {
            CookieStatus stat = CookieStatus.None;
            userID = 0;
            createTime = dateBase;
            string data = "";
            if (HttpContext.Current.Request.Cookies[CookName] != null)
            {
                // Starts as BadData and is raised only after the hash and age checks pass. Because
                // of this, an expired cookie ends as BadData and is removed.
                stat = CookieStatus.BadData;
                data = HttpContext.Current.Request.Cookies[CookName].Value;
                if (enableLog)
                {
                    if (data == null)
                    {
                        WriteCookieLog("cookie value: null");
                    }
                    if (data == "")
                    {
                        WriteCookieLog("cookie value: empty string");
                    }
                }
                try
                {
                    if (cipher)
                    {
                        data = UnprotectCookieValue(data);
                    }
                }
                catch
                {
                    // Failed decryption is handled as an empty value, so the checks below are
                    // skipped and the status stays BadData.
                    data = "";
                    WriteCookieLog("error while decrypting");
                }
            }
            if (data != "")
            {  // kontrola platnosti hashe
                // The first 22 characters are the hash. The hash is recomputed over the rest and
                // compared, so any change to the ID or time invalidates the cookie.
                string hash = Strings.Substring_ext(data, 0, 22);
                data = Strings.Substring_ext(data, 22, 0);
                if (hash != CalcCookieHash(data, HttpContext.Current))
                {
                    data = "";
                    WriteCookieLog("unvalid hash");
                }
            }
            if (data != "")
            {  // kontrola casu
                // Reads the 10-digit time field that follows the 8-digit user ID, and the next
                // character as the permanent marker.
                createTime = ParseCookieTime(Strings.Substring_ext(data, 8, 18));
                bool isPermanent = Strings.Substring_ext(data, 18, 19) == "p";
                DateTime now = DateTime.Now;
                // If permanent logins are disabled in config, a "p" cookie gets the normal short
                // expiry checks. A refresh then rewrites it as non-permanent.
                if (isPermanent && acceptPermantentLogin)
                {
                    // A permanent cookie is accepted for half of its 366 days, which is 183 days.
                    // After that it is renewed as permanent, never expired, because this branch
                    // has no upper age limit.
                    TimeSpan x = TimeSpan.FromMilliseconds(permanentLoginDuration.TotalMilliseconds / 2);
                    if (createTime + x > now)
                    {
                        userID = Conv.ToInt(Strings.Substring_ext(data, 0, 8));
                        stat = CookieStatus.Ok;
                        WriteCookieLog("accepting permanent cookie");
                    }
                    else
                    {
                        userID = Conv.ToInt(Strings.Substring_ext(data, 0, 8));
                        stat = CookieStatus.OldPermanent;
                        WriteCookieLog("renewing permanent cookie");
                    }
                } 
                else if (createTime + AuthentizeUtils.expD1 + AuthentizeUtils.expD2 >= now)
                {
                    userID = Conv.ToInt(Strings.Substring_ext(data, 0, 8));
                    stat = CookieStatus.Old;
                    // Example with the defaults: a 7-minute-old cookie is Ok, a 12-minute-old one
                    // is Old and renewed, and a 30-minute-old one exceeds 25 minutes and stays
                    // BadData.
                    if (createTime + AuthentizeUtils.expD1 >= now)
                    {
                        stat = CookieStatus.Ok;
                        WriteCookieLog("accepting cookie");
                    }
                    else
                    {
                        WriteCookieLog("renewing cookie");
                    }
                }
                else
                {
                    WriteCookieLog("expired cookie");
                }
            }
            return stat;
        }
        /// <summary>
        /// Vytvari hash pro kontrolu cookie, CalcAuthHash
        /// </summary>
        /// <param name="data"></param>
        /// <param name="cx"></param>
        /// <returns></returns>
        private static string CalcCookieHash(string data, HttpContext cx)
        {
            // Ports are stripped from the forwarded list, so a proxy that changes the source port
            // between requests does not change the hash.
            string forwarded = AdjustXForward(cx.Request.Headers["X-Forwarded-For"]);

            string uh = cx.Request.UserHostAddress;
            if (omitClientIP)
            {
                uh = "CLIENT_IP_SECRET";
            }
            // Both saving and parsing call this with the same request values. A change in user
            // agent, forwarded chain, server machine or app path between requests therefore makes
            // the stored hash no longer match.
            string x = data + cx.Request.UserAgent + "zt7d" + uh + "ar33" + forwarded + cx.Server.MachineName + Glob.LocalAppPath;
            return Crypto.HashBase64(x);
        }
        private static DateTime ParseCookieTime(string v)
        {
            // An unparsable time falls back to 1990, which fails the normal age check.
            DateTime result = dateBase;
            try
            {
                int seconds = Conv.ToInt(v);
                result = dateBase + TimeSpan.FromSeconds(seconds);
            }
            catch
            {
            }
            return result;
        }
        [HasTest("T_AdjustXForward")]
        private static string AdjustXForward(string s)
        {
            if (s == null)
                return "";
            string result = reIP4.Replace(s, m =>
            {
                return m.Groups["ip"].Value;
            });
            return result;
        }
        #endregion
	}
}
