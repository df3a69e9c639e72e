/*
 * Provides one process-wide search module, registered through the ASP.NET module pipeline, that
 * runs searches over a set of fields. Search splits the phrase into terms with the subclass's
 * PreparePhrase. It then calls SearchElement for each term and field, passing a weight based on
 * the term's position. Or and Phrase modes pile every hit into one collection, while And mode
 * intersects the hits of each term. The result is finished before it is returned, and the
 * registered instance lives in a static field shared by all callers.
 */
using System.Linq;

namespace Bet.JellyPot.Search
{
  using System.Web;
  using System.Data.SqlClient;
  using GalviRen;

  /// <summary>
  /// Summary description for Search.
  /// </summary>
  public abstract partial class SearchModule : IHttpModule
  {
    /// <summary>
    /// Holds the registered module. It stays null until Current or SetSearchModule fills it.
    /// </summary>
    protected static SearchModule _currentModule = null;

    /// <summary>
    /// Init calls this to get the instance it registers.
    /// </summary>
    protected abstract SearchModule GetCurrentModule();
    protected internal abstract string ConvertToSearchableContent(Language lang, IField f);
    /// <summary>
    /// The order of the returned terms sets their weights through wRanks, and empty strings are
    /// skipped.
    /// </summary>
    protected abstract string[] PreparePhrase(SearchMode sm, string s);

    public static SearchModule Current
    {
      get
      {
        SearchModule mod = _currentModule;
        if (mod == null)
        {
          // If nothing was registered yet, a BasicSearchModule is created and kept. Reading
          // Current before Init therefore fixes the type, and a later Init with another module
          // type throws.
          mod = new BasicSearchModule();
          _currentModule = mod;
        }
        return mod;
      }
    }

    public static void SetSearchModule(SearchModule sm)
    {
      // Registering the same type again replaces the instance; a different type is refused.
      if (_currentModule != null && _currentModule.GetType() != sm.GetType())
      {
        throw new CmsException("Registration of more than one SearchModule is not possible.");
      }
      _currentModule = sm;
    }

    public void Init(HttpApplication app)
    {
      SearchModule mod = GetCurrentModule();
      SetSearchModule(mod);
    }

    public void Dispose()
    {
    }
    
    #region  ...  Search  ...

    public SearchResultCol Search(SearchDefinition sd)
    {
      if (sd.mode == SearchMode.And)
      {
        return SearchAND(sd);
      }
      else if (sd.mode == SearchMode.Phrase)
      {
        // Phrase mode takes the same path as Or; only PreparePhrase sees which mode it was.
        return SearchOR(sd);
      }
      else if (sd.mode == SearchMode.Or)
      {
        return SearchOR(sd);
      }
      else 
      {
        throw new WrongImplementationException("Ex 24");
      }
    }

    /// <summary>
    /// Weight by term position: the first term scores 10, the third 4, and the seventh onward falls
    /// back to 1.
    /// </summary>
    private static int[] wRanks = new int[] { 10, 6, 4, 3, 2, 1 };

    // V vysledku zachovano poradi, v jakem jsou prvky v 'phrame'. Neni to ale podstatne!
    private SearchResultCol SearchOR(SearchDefinition sd)
    {
      SearchResultCoreCol res = new SearchResultCoreCol(sd);
  
      string[] phrase = PreparePhrase(sd.mode, sd.phrase);

      for (int i = 0; i < phrase.Length; i++)
      {
        if (phrase[i] != "")
        {
          int phraseWeight = 1;
          if (i < wRanks.Length) { phraseWeight = wRanks[i]; }
          foreach (SearchField sf in sd.fields)
          {
            SearchElement(res, sf, sd.lang, sd.collationMode, phrase[i], phraseWeight);
          }
        }
      }
      res.Finish();
      return res;
    }

    // V vysledku zachovano poradi, v jakem jsou prvky v 'phrame'. Neni to ale podstatne!
    private SearchResultCol SearchAND(SearchDefinition sd)
    {
      // Stays null until the first non-empty term, which seeds it. Each later term narrows it by
      // intersection.
      SearchResultCoreCol union = null;
      string[] phrase = PreparePhrase(sd.mode, sd.phrase);
      for (int i = 0; i < phrase.Length; i++)
      {
        if (phrase[i] != "")
        {
          int phraseWeight = 1;
          if (i < wRanks.Length) { phraseWeight = wRanks[i]; }
          SearchResultCoreCol partialSearch = new SearchResultCoreCol(sd);
          foreach (SearchField sf in sd.fields)
          {
            SearchElement(partialSearch, sf, sd.lang, sd.collationMode, phrase[i], phraseWeight);
          }
          if (union == null)
          {
            union = partialSearch;
          }
          else
          {
            union.Intersect(partialSearch);
          }
        }        
      }
      if (union == null) { 
        // When every term is empty, an empty collection is returned instead of null.
        union = new SearchResultCoreCol(sd); }
      union.Finish();
      return union;
    }

    #endregion
  }
}
