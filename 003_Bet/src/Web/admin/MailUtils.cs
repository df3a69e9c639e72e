/*
 * Loads e-mail body texts by language and tag, trims their leading whitespace and optionally fills
 * String.Format placeholders. BodyVars is a string map in which a missing key reads as null.
 */
using System;
using System.Collections.Generic;

using GalviRen;

using Bet.JellyPot;


namespace Bet.JellyPot.Registration
{
	public class MailUtils
	{
		public class BodyVars
		{
			protected Dictionary<string, string> h;

			public string this[string key]
			{
				get
				{
					// A missing key returns null instead of throwing.
					if (!h.ContainsKey(key)) return null;
					return h[key];
				}
				set
				{
					// Assigning null to an existing key removes it rather than storing null.
					if (value == null && h.ContainsKey(key))
					{
						h.Remove(key);
						return;
					}

					h[key] = value;
				}
			}

			public bool HasKey(string key)
			{
				return h.ContainsKey(key);
			}

			public int Count
			{
				get { return h.Count; }
			}

			public string[] keys
			{
				get {
					string[] res  = new string[h.Count];
					h.Keys.CopyTo(res , 0);
					return res;
				}
			}
				
			public BodyVars()
			{
				h = new Dictionary<string, string>();
			}

		}

		//////////////////////////////// 

		protected MailUtils()
		{
		}

		public static string GetBody(Language lang, string tag)
		{
			return GetBody(lang, tag, null);
		}

		public static string GetBody(Language lang, string tag, params object[] args)
		{
			string res = TextUtils.GetText(lang, tag);
			res = EmailFormUtils.RemoveLeadingWhitespaces(res);

			// The two-argument overload passes null here, so braces in that text are left
			// unformatted.
			if (args != null)
				res = String.Format(res, args);

			return res;
		}
	}
}
