using System.Text.RegularExpressions;
using GalviRen;

namespace Bet.JellyPot
{
	/// <summary>
	/// Textová část adresy proměnné (slug) podle atributu urlSlug jejího typu v site.config,
	/// např. urlSlug="{title}" dá pro titulek "Nová zpráva" text "nova-zprava".
	/// </summary>
	public static class UrlRewriteUtils
	{
		/// <summary>Pole ve vzoru urlSlug: {pole}</summary>
		public static readonly Regex rePatternField = new Regex(@"\{(?<pole>[^{}]+)\}", RegexOptions.Compiled);

		/// <summary>Znaky, které v adrese (a mimo pole ve vzoru urlSlug) stát nesmí</summary>
		public static readonly Regex reUnvalidPatternChars = new Regex(@"[^a-zA-Z0-9_\-]", RegexOptions.Compiled);

		const int maxLength = 60;

		/// <summary>
		/// Slug proměnné v jazyce lang; null, když typ proměnné urlSlug nemá ("" či "none").
		/// </summary>
		public static string GetUrlSequence(Language lang, Variable v)
		{
			string pattern = v.varType.urlSlug;
			if (pattern == null || pattern == "" || pattern == "none") return null;
			if (pattern.IndexOf("{") == -1) pattern = "{" + pattern + "}";
			string text = rePatternField.Replace(pattern, m => v.GetFieldComplex(m.Groups["pole"].Value).FormatedValue(lang, null));
			text = reUnvalidPatternChars.Replace(TextEncondings.RemoveAccents(text).ToLower(), "-");
			return Regex.Replace(text, "-{2,}", "-").Trim('-');
		}

		/// <summary>
		/// Zkrátí slug na nejvýše 60 znaků (v místě pomlčky, je-li to možné).
		/// </summary>
		public static string ShortenUrl(string s)
		{
			if (s == null || s.Length <= maxLength) return s;
			s = s.Substring(0, maxLength);
			int i = s.LastIndexOf('-');
			return (i > 0 ? s.Substring(0, i) : s).Trim('-');
		}
	}
}
