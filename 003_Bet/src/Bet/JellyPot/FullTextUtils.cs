using System;

using Bet.AppBase;
using GalviRen;

using Bet.JellyPot.Admin;

namespace Bet.JellyPot {
	// Funkce pouzivane pro vyhledavani text.
	public class FulltextUtils {

		protected FulltextUtils() {}

		// Odstraní chars, které nemá smysl ukládat do fulltextu
		public static string RemoveUnvalidChars(string s)
		{
			return RemoveUnvalidChars(s, "");
		}

		// Odstraní chars, které nemá smysl ukládat do fulltextu
		public static string RemoveUnvalidChars(string s, string replacement)
		{
			string[] a = {
				"\r",
				"\n",
				"\t",
				".",
				":",
				"!",
				"?",
				",",
				";",
				"-",
				"_",
				"'",
				"\"",
				"\\",
				"*",
				"/",
				"+",
				"=",
				"@",
				"(",
				")",
				"[",
				"]",
				"{",
				"}",
				"<",
				">"            
			};

			// Entries are replaced in the order listed, e.g. with replacement " " the string
			// "a.b,c" becomes "a b c".
			for (int i = 0; i < a.Length; i++) {
				s = s.Replace(a[i], replacement);
			}

			return s;
		}
	}

}
