/*
 * Scores one search word against one field: every variable of the field's type in the variable XML
 * is loaded, its field text is normalized like the word, and its non-overlapping hits add a rank
 * to the caller's result collection.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;

namespace Bet.JellyPot.Search
{
  using GalviRen;

  public abstract partial class SearchModule
  {
    private static Regex reSpaces = new Regex(@"\s+", RegexOptions.Compiled);

    // Prohleda pole 'sf' vsech promennych typu 'sf.typeName' v datovem souboru (promenne jineho jazyka vynecha).
    // Rank nalezu = vaha slova * priorita pole * pocet vyskytu.
    private void SearchElement(SearchResultCoreCol res, SearchField sf, Language lang, CollationMode cMode, string word, int weight)
    {
      string w = Normalize(word, cMode);
      XmlDocument xDoc = VarDbUtils.GetVarXDoc();
      // An empty word must stop here, because the counting loop would find it at the same position
      // forever.
      if (w == "" || xDoc == null) { return; }

      XmlNodeList nl = xDoc.DocumentElement.SelectNodes(
        string.Format("/JellyPotData/Variables//Variable[@type=\"{0}\"]", sf.typeName));
      foreach (XmlElement el in nl)
      {
        Variable v = Variable.GetById(VarIdUtils.DecodeInt(XmlUtils.Attribute(el, "id")), NotFoundMode.ReturnNull);
        // Variables without a language match every searched language.
        if (v == null || (v.lang != Language.Empty && v.lang != lang)) { continue; }

        string text = Normalize(ConvertToSearchableContent(lang, v.GetField(sf.fieldName, NotFoundMode.ReturnNull)), cMode);
        int count = 0;
        // The next search starts after the whole hit, so hits never overlap: "aa" in "aaaa" counts
        // 2.
        for (int i = text.IndexOf(w, StringComparison.Ordinal); i >= 0; i = text.IndexOf(w, i + w.Length, StringComparison.Ordinal))
        {
          count++;
        }
        if (count > 0)
        {
          // For example, weight 3, priority 2 and 4 hits give rank 24.
          res.Add(v, weight * sf.priority * count);
        }
      }
    }

    // mezery sjednoti, mala pismena, bez diakritiky pri AccentInsezitive
    private static string Normalize(string s, CollationMode cMode)
    {
      s = reSpaces.Replace(s, " ").Trim().ToLowerInvariant();
      if (cMode == CollationMode.AccentInsezitive) { s = TextEncondings.RemoveAccents(s); }
      return s;
    }
  }
}
