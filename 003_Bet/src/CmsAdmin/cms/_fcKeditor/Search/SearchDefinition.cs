/*
 * Holds the settings of one search: the fields to search, the mode, the language, the collation
 * mode and the phrase. The constructor sets each of them once, and a null phrase is stored as an
 * empty string.
 */
namespace Bet.JellyPot.Search
{
  public class SearchDefinition
  {
    public SearchFields fields { get; protected set; }
    public SearchMode mode { get; protected set; }
    public Language lang { get; protected set; }
    public string phrase { get; protected set; }
    public CollationMode collationMode { get; protected set; }

    public SearchDefinition(SearchFields fields, SearchMode mode,
      Language lang, CollationMode cMode, string phrase)
    {
      this.fields = fields;
      this.mode = mode;
      this.lang = lang;
      this.collationMode = cMode;
      this.phrase = phrase;
      if (this.phrase == null) { this.phrase = ""; }
    }
  }
}
