using System.Collections;
using System.Collections.Generic;


namespace GalviRen {
  /// <summary>Zjednodušení práce s 2D hashtable indexovaného dvěma objekty
  /// </summary>
  public class Hashtable2D {
    /// <summary>Interní hashtable
    /// </summary>
    protected Hashtable _main;
    /// <summary>Interní hashtable s klíči pouze pro hodnoty sloupců
    /// </summary>
    protected Hashtable _cols;
    /// <summary>Interní hashtable s klíči pouze pro hodnoty ř
    /// </summary>
    protected Hashtable _rows;
    public Hashtable2D() {
      _main = new Hashtable();
      _rows = new Hashtable();
      _cols = new Hashtable();
    }
    /// <summary>Vrací (set/get) hodnota geteru dvojice provázaná, setter do kolekcí _rows a _colls přídá section=null
    /// </summary>
    public object this[object r, object s] {
      set {
        _main[new Key(r, s)] = value;
        _rows[r] = null;
        _cols[s] = null;
      }
      get {
        return _main[new Key(r, s)];
      }
    }
    /// <summary>Vrací kolekci všech sloupců
    /// </summary>
    public ICollection Cols {
      get { return _cols.Keys; }
    }
    /// <summary>Vrací kolekci všech řádků
    /// </summary>
    public ICollection Rows {
      get { return _rows.Keys; }
    }
    /// <summary>Zvyší hodnotu hashtable s klíči r, s o hodnotu value
    /// </summary>
    public void Plus(object r, object s, int value) {
      this[r, s] = Conv.ToInt(this[r, s]) + value;
    }
    /// <summary>Zvyší hodnotu hashtable s klíči r, s o hodnotu value
    /// </summary>
    public void Plus(object r, object s, decimal value) {
      this[r, s] = Conv.ToDec(this[r, s]) + value;
    }
    /// <summary>Vrací sumu v daném sloupci, tedy sumu ze všech řádků
    /// </summary>
    /// <param name="s">id - klíč sloupce</param>
    public decimal  SumaInCol(object s) {
      decimal res = 0;
      foreach (object r in _rows.Keys) {
        res += Conv.ToDec(this[r, s]);
      }
      return res;
    }
    /// <summary>Vrací sumu v daném řádku, tedy sumu ze všech sloupců
    /// </summary>
    /// <param name="r">id klíč řádku</param>
    public decimal SumaInRow(object r) {
      decimal res = 0;
      foreach (object s in _cols.Keys) {
        res += Conv.ToDec(this[r, s]);
      }
      return res;
    }
    /// <summary>Vrací sumu v celé tabulce
    /// </summary>
    public decimal Suma() {
      decimal res = 0;
      foreach (object r in _main.Keys) {
        res += Conv.ToDec(_main[r]);
      }
      return res;
    }

    /// <summary>Struktura reprezentují klíč celé hashtable jako dvojici Key. Na to místo se dá použít KeyValuePair
    /// </summary>
    protected struct Key {
      public object r;
      public object s;
      public Key(object r, object s) {
        this.r = r;
        this.s = s;
      }
    }
  } // class Hashtable2D
} // namespace
