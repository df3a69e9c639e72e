/*
 * Represents one hit of a search: a variable ID with a rank that can be added to, tied to the
 * result collection that supplies the search definition. The variable is loaded by ID on first use
 * unless SetVariable has already supplied it.
 */
using System;

namespace Bet.JellyPot.Search
{
  [Serializable]
  public class SearchResult
  {
    protected Variable _v;

    protected SearchResultCol _parentCol;

    public int varID { get; protected set; }
    public decimal rank { get; protected set; }

    public Variable v
    {
      get
      {
        if (_v == null) { _v = Variable.GetById(varID); }
        return _v;
      }
    }

    internal void SetVariable(Variable v)
    {
      _v = v;
    }

    public SearchDefinition searchDefinition { get { return _parentCol.searchDefinition; } }
    public SearchResultCol parentCollection { get { return _parentCol; } }

    /// <summary>
    /// Merges another hit for the same variable by summing the ranks, so 2.5 plus 1.0 gives 3.5. A
    /// different varID throws.
    /// </summary>
    internal void Add(SearchResult sr)
    {
      if (varID != sr.varID)
      {
        throw new ArgumentException("Lze scitat pouze vysledky stejnych prommenych");
      }
      rank += sr.rank;
    }

    internal SearchResult(SearchResultCol parentCol, int varID, decimal rank)
    {
      this._parentCol = parentCol;
      this.varID = varID;
      this.rank = rank;
    }
  }


}
