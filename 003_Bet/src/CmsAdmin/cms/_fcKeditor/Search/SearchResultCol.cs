/*
 * Holds search results and lets a pageable repeater sort, slice and filter them, with each new
 * collection keeping the same search definition. Sorting replaces the internal list, while range
 * and security filtering build new collections and leave this one unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using GalviRen;

namespace Bet.JellyPot.Search
{
  /// <summary>
  /// Výsledky hledání (seřazené podle ranku), stránkovatelné repeatery jako IPageableCol.
  /// </summary>
  public class SearchResultCol : IACol<SearchResult>, IPageableCol
  {
    public SearchDefinition searchDefinition { get; protected set; }

    public void SortPC(Language lang, Order order)
    {
      if (order == null || order.IsEmpty) { return; }
      // OrderBy is a stable sort, so results that tie on every order field keep their current
      // sequence.
      _al = _al.OrderBy(r => r, Comparer<SearchResult>.Create((r1, r2) =>
      {
        int result = 0;
        for (int i = 0; i < order.Count && result == 0; i++)
        {
          IField f1 = r1.v.GetField(order[i].fieldName);
          // The field comparison is multiplied by the direction, 1 ascending or -1 descending, and
          // a later field decides only while all earlier ones tie.
          result = f1.CompareWith(lang, r2.v.GetField(order[i].fieldName)) * (int)order[i].direction;
        }
        return result;
      })).ToList();
    }

    // prvky zustavaji v puvodni kolekci (Count z vysledku tak vraci pocet vsech nalezenych)
    public IPageableCol GetRangePC(int startIdx, int count)
    {
      SearchResultCol col = new SearchResultCol(searchDefinition);
      // GetRange throws when startIdx plus count runs past the end, so the caller must clamp the
      // page.
      col._al = _al.GetRange(startIdx, count);
      return col;
    }

    public IPageableCol ApplySecurityPC(Language lang, string visibleFor, string hiddenFor)
    {
      SearchResultCol col = new SearchResultCol(searchDefinition);
      foreach (SearchResult r in _al)
      {
        if (SecureUtils.VyhodnotPrava(lang, visibleFor, hiddenFor, r.v))
        {
          // Each copy keeps its id and rank but belongs to the new collection, and the already
          // loaded variable is handed over.
          SearchResult sr = new SearchResult(col, r.varID, r.rank);
          sr.SetVariable(r.v);
          col._al.Add(sr);
        }
      }
      return col;
    }

    internal SearchResultCol(SearchDefinition sd)
    {
      this.searchDefinition = sd;
    }
  }
}
