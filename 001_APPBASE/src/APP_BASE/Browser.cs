/*
 * Reads the current HTTP request's User-Agent and Accept-Language headers. Substring checks flag a
 * few browser families, and the language header is parsed into entries ranked by their quality
 * weight.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Web;

using GalviRen;

namespace Bet.AppBase
{
	public static class Browser
	{

		public static string UserAgent
		{
			get { return HttpContext.Current.Request.Headers["User-Agent"]; }
		}

		public static bool isIE
		{
			get
			{
				string ua = UserAgent;
				// This test is case-sensitive, and a request without a User-Agent header gives
				// false instead of throwing.
				return ua != null && ua.IndexOf("MSIE") > -1;
			}
		}

		public static bool isMac
		{
			get
			{
				string ua = UserAgent;
				return ua != null && ua.IndexOf("Macintosh") > -1;
			}
		}

		public static bool isChrome
		{
			get
			{
				string ua = UserAgent;
				return ua != null && ua.IndexOf("Chrome") > -1;
			}
		}

		public static Lang[] Languages
		{
			get { return Lang.GetLangs(Conv.ToStringN(HttpContext.Current.Request.Headers["Accept-Language"])); }
		}

		public class Lang
		{
			/// <summary>
			/// A match is a language tag of up to 8 letters or '*', then an optional country part,
			/// then an optional q weight of 1 or 0.x. For example, "en-US;q=0.8" gives lang "en",
			/// country "US" and q "0.8".
			/// </summary>
			protected static Regex reLang = new Regex(@"(?<lang>[a-z\*]{1,8})(-(?<country>[a-z]{1,8}))?(\s*;\s*q\s*=\s*(?<q>1|0(\.[0-9]+)?))?", RegexOptions.Compiled | RegexOptions.IgnoreCase);

			public string langName { get; protected set; }
			public string country { get; protected set; }
			public int quality { get; protected set; }

			protected Lang() { }

			public static Lang[] GetLangs(string s)
			{
				if (s == null) { throw new ArgumentNullException("s"); }

				List<Lang> list = new List<Lang>();
				foreach (Match m in reLang.Matches(s))
				{
					if (!m.Success)
					{
						break;
					}
					Lang l = new Lang();
					l.langName = m.Groups["lang"].Value;
					l.country = m.Groups["country"].Value;
					// Quality is stored as an integer in thousandths, so q=0.8 becomes 800. The
					// int cast truncates any digits past the third decimal place.
					l.quality = (int) (Conv.ToDec(m.Groups["q"].Value, 1) * 1000);

					list.Add(l);
				}

				// Entries are ordered by quality with the highest first, so element 0 is the most
				// preferred language.
				Permutation.Sort(list, (Order) "quality desc");

				return list.ToArray();
			}
		}
	}
}
