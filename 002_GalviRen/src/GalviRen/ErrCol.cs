using System;
using System.Collections.Generic;


namespace GalviRen {
  /// <summary>Třída reprezentující chybovou zprávu
  /// </summary>
  public class ErrMsg {

    #region vlastnosti

    /// <summary>Typ chyby
    /// </summary>
    public ErrType errType {
      get;
      protected set;
    }
    /// <summary>Zpráva vracená chybou
    /// </summary>
    public string msg {
      get;
      set;
    }
    /// <summary>Podrobnější popis chyby, může obsahovat odkazy na WiKi nebo podobně
    /// </summary>
    public string details {
      get;
      set;
    }
    /// <summary>název typu chyby
    /// </summary>
    public string errTypeName {
      get {
        if (errType == ErrType.None || errType == ErrType.Undefined)
          return "";
        if (errType == ErrType.Err)
          return "Err";
        if (errType == ErrType.Wrn)
          return "Wrn";
        if (errType == ErrType.Inf)
          return "Inf";
        if (errType == ErrType.Msg)
          return "Msg";
        throw new WrongImplementationException("Ex 29");
      }
    }

    #endregion proeprties

    #region konstruktory

    /// <summary>Vytvoří novou chyebovou zprávu
    /// </summary>
    public ErrMsg(ErrType errType) {
      this.errType = errType;
    }
    /// <summary>Vytvoří novou chyebovou zprávu
    /// </summary>
    public ErrMsg(string msg) {
      errType = ErrType.Undefined;
      this.msg = msg;
    }
    /// <summary>Vytvoří novou chyebovou zprávu
    /// </summary>
    public ErrMsg(ErrType errType, string msg) {
      this.errType = ErrType.Undefined;
      this.errType = errType;
      this.msg = msg;
    }
    /// <summary>Vytvoří novou chyebovou zprávu
    /// </summary>
    public ErrMsg(ErrType errType, string msg, string details) {
      this.errType = errType;
      this.msg = msg;
      this.details = details;
    }
    #endregion konstruktory

  } // class ErrMsg


  /// <summary>Kolekce chybových zpráv
  /// </summary>
  public class ErrCol: IACol<ErrMsg> {
    /// <summary>Zda kolekce je prázdná, tedy vlastně, zda je OK
    /// </summary>
    public bool isNoErrs {
      get {
        return _al.Count == 0;
      }
    }
    public bool isErrs {
      get {
        return _al.Count > 0;
      }
    }
    public bool IsErrsOfType(ErrType errType) {
      foreach (ErrMsg err in _al)
        if (err.errType == errType)
          return true;
      return false;
    }

    #region konstruktory

    /// <summary>Vytvoří novou chybovou zprávu
    /// </summary>
    public ErrMsg Add(ErrMsg errMsg) {
      _al.Add(errMsg);
      return errMsg;
    }
    /// <summary>Vytvoří novou chybovou zprávu, která je předaná jako string a je opatřena tagem ErrType.Undefined
    /// </summary>
    public ErrMsg Add(string errMsg) {
      ErrMsg em = new ErrMsg(errMsg);
      _al.Add(em);
      return em;
    }
    /// <summary>Vytvoří novou chybovou zprávu, která je opatřena pouze tagem ErrType.Undefined
    /// </summary>
    public ErrMsg Add(string errMsg, params object[] args) {
      ErrMsg em = new ErrMsg(String.Format(errMsg, args));
      _al.Add(em);
      return em;
    }
    /// <summary>Vytvoří novou chybovou zprávu s typem a popisem
    /// </summary>
    public ErrMsg Add(ErrType errType, string errMsg) {
      ErrMsg em = new ErrMsg(errType, errMsg);
      _al.Add(em);
      return em;
    }
    /// <summary>Vytvoří novou chybovou zprávu s typem a popisem
    /// </summary>
    public ErrMsg Add(ErrType errType, string errMsg, params object[] args) {
      ErrMsg em = new ErrMsg(errType, String.Format(errMsg, args));
      _al.Add(em);
      return em;
    }
    /// <summary>Přidá do seznamu další chybové zprávy-... z jiné kolekce
    /// </summary>
    public void Add(ErrCol errs) {
      _al.AddRange(errs._al);
    }
    /// <summary>Přidá do seznamu další chybové zprávy, v typovaném poli zpráv
    /// </summary>
    public void Add(string[] errs) {
      foreach (string err in errs)
        _al.Add(new ErrMsg(err));
    }
    #endregion konstruktory

    public string[] errMsgs {
      get {
        List<string>res = new List<string>();
        foreach (ErrMsg err in _al)
          res.Add(err.msg);
        return res.ToArray();
      }
    }

    #region constructor

    public ErrCol() {
      _al = new List<ErrMsg>();
    }

    #endregion

  } // class ErrCol
} // namespace
