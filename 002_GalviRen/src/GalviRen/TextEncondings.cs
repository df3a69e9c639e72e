using System.Globalization;
using System.Text;

namespace GalviRen {
	/// <summary>
	/// Text encoding helpers.
	/// </summary>
	public static class TextEncondings {
		/// <summary>
		/// Removes diacritics (háčky, čárky, kroužky) from the text: "Žluťoučký" -> "Zlutoucky".
		/// </summary>
		public static string RemoveAccents(string s) {
			if (s == null) return null;
			StringBuilder sb = new StringBuilder(s.Length);
			// FormD splits an accented letter into its base letter and combining marks. Dropping
			// the NonSpacingMark chars keeps the base, so "č" becomes "c".
			foreach (char c in s.Normalize(NormalizationForm.FormD))
				if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
					sb.Append(c);
			// Recomposes the remaining characters.
			return sb.ToString().Normalize(NormalizationForm.FormC);
		}
	}
}
