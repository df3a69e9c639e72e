using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;


namespace GalviRen { 
  /// <summary>
  /// Řazení
  /// </summary>
  [Serializable()]
  public class Order : IACol<OrderField>  {

    /// <summary>Zda Order neobsahuje žádné pole
    /// </summary>
    public bool IsEmpty {
      get {
        return (Count == 0);
      }
    }
    /// <summary>Přídá na konec Order nový order
    /// </summary>
    public void Add(string fieldName, OrderDirection direction) {
      _al.Add(new OrderField(fieldName, direction));
    }
    /// <summary>Přídá na konec Order nový ord se směrem Asc
    /// </summary>
    public void Add(string fieldName) {
      _al.Add(new OrderField(fieldName, OrderDirection.Asc));
    }
    public void AddRange(Order s) {
      this._al.AddRange(s._al);
    }


    #region konstruktory

    public Order()  {
      _al = new List<OrderField>();
    }
    public Order(Order ord): this() {
      foreach(OrderField ordItem in ord._al) {
        _al.Add(new OrderField(ordItem));
      }
    }

    [HasTest("T1 - test je napsan prostrednictvim metody Get")]
    Order(string fieldNames): this() {
      // z řetězce
      if (fieldNames == null || fieldNames.Trim()=="") return;

      foreach (string fieldName in fieldNames.Split(new char[] {','})) {
        Match m = reOrder.Match(fieldName);
        if (!m.Success)
          throw new OrderException("Syntakticky chybné zadání třídění (zadaný řetězec: {0})", fieldNames);
        OrderDirection direkt = OrderDirection.Asc;
        if (m.Groups["order"].Value.ToLower() == "desc")
          direkt = OrderDirection.Desc;
        this.Add(m.Groups["pole"].Value, direkt);
      }
    }

    #endregion

    #region static

    /// <summary>parsuje řetězec a vrací Ord
    /// </summary>
    [HasTest("T1")]
    public static Order Get(string fieldNames) {
      return new Order(fieldNames);
    }
    /// <summary>získá jednoduchý Ord obsahující jedno pole ve vzestupném pořárku
    /// </summary>
    public static Order GetSimple(string ret) {
      return Order.GetSimple(ret, OrderDirection.Asc);
    }
    /// <summary>získá jednoduchý Ord obsahující jedno pole ve vzestupném nebo sestupném
    /// </summary>
    public static Order GetSimple(string ret, OrderDirection orderDirection) {
      return new Order() { { ret, orderDirection } };
    }

    /// <summary>získase prázdný ord
    /// </summary>
    public static Order GetEmpty() {
      return new Order();
    }

    #endregion static

    #region save & view

    /// <summary>metoda vrací textový řetězec popisující tento Ord
    /// </summary>
    [HasTest("T1")]
    public override string ToString() {
      string[] res = new string[this.Count];
      for (int i = 0; i < this.Count; i++)
        res[i] = String.Format("{0} {1}", this[i].fieldName, this[i].direction);
      return string.Join(", ", res);
    }

    #endregion save & view

    #region operators

    public static implicit operator Order(string fieldNames) {
      return new Order(fieldNames);
    }
    public static implicit operator string(Order order) {
      return order.ToString();
    }


    #endregion operators

    /// <summary>regxp pr odebrání pole a směru z řetězce
    /// </summary>
    static Regex reOrder = new Regex(@"^\s*(?<pole>\S+)\s*(?<order>(asc|desc)){0,1}\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
  } // class Order

} // namespace GalviRen
