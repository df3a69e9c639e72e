using System;
using System.Web;

namespace Bet.JellyPot.Search
{
  using GalviRen;

  /// <summary>
  /// Vychozi SearchModule: hleda primo v prohledavatelnych polich datoveho souboru.
  /// </summary>
  public class BasicSearchModule : SearchModule
  {
    protected override SearchModule GetCurrentModule()
    {
      return this;
    }

    // text pole bez html znacek, entit a interpunkce
    protected internal override string ConvertToSearchableContent(Language lang, IField f)
    {
      string s = HttpUtility.HtmlDecode(HtmlUtils.RemoveAllTags(f.Value(lang)));
      return FulltextUtils.RemoveUnvalidChars(s, " ");
    }

    // Phrase = cela fraze jako jeden prvek, jinak jednotliva slova v poradi zadani
    protected override string[] PreparePhrase(SearchMode sm, string s)
    {
      s = FulltextUtils.RemoveUnvalidChars(s, " ").Trim();
      if (sm == SearchMode.Phrase)
      {
        return new string[] { s };
      }
      return s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
    }
  }
}
