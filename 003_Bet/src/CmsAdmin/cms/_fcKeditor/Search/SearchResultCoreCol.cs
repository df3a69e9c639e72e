using System.Collections.Generic;
using System.Linq;

namespace Bet.JellyPot.Search
{
  /// <summary>
  /// Rozpracovany vysledek hledani: nalezy tychz promennych se scitaji.
  /// </summary>
  internal class SearchResultCoreCol : SearchResultCol
  {
    protected Dictionary<int, SearchResult> _byId;

    internal void Add(Variable v, decimal rank)
    {
      SearchResult sr;
      if (_byId.TryGetValue(v.id, out sr))
      {
        sr.Add(new SearchResult(this, v.id, rank));
        return;
      }
      sr = new SearchResult(this, v.id, rank);
      sr.SetVariable(v);
      _byId.Add(v.id, sr);
      _al.Add(sr);
    }

    // Zustanou jen promenne nalezene v obou vysledcich, rank se secte.
    internal void Intersect(SearchResultCoreCol col)
    {
      _al = _al.Where(sr => col._byId.ContainsKey(sr.varID)).ToList();
      foreach (SearchResult sr in _al) { sr.Add(col._byId[sr.varID]); }
      _byId = _al.ToDictionary(sr => sr.varID);
    }

    // Seradi podle ranku sestupne; pri shode zustava poradi nalezeni.
    internal void Finish()
    {
      _al = _al.OrderByDescending(sr => sr.rank).ToList();
    }

    internal SearchResultCoreCol(SearchDefinition sd)
      : base(sd)
    {
      _byId = new Dictionary<int, SearchResult>();
    }
  }
}
