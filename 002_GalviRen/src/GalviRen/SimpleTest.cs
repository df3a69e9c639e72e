using System;
using System.Text;
using System.Xml.Schema;
using System.Xml.Serialization;
using GalviRen;

namespace GalviRen {
  /// <summary>Knihovna pro provádění jednodušších testů "bez kódu"
  /// </summary>
  public class SimpleTest {

    /// <summary>název testu
    /// </summary>
    protected string _nazev;
    /// <summary>informace, zda dosavadní výsledek testu je OK
    /// </summary>
    protected bool _ok;

    /// <summary>htmlová reprezentace výsledku dosavadní
    /// </summary>
    protected StringBuilder _htmlRes;
    /// <summary>informace, zda se mají psát ok řádky. CÚ info, že data byla zapsána, uložit info
    /// </summary>
    protected bool _writeOkLines;

    /// <summary>očekávaná výjimka
    /// </summary>
    protected Type _e1;
    /// <summary>skutečná výjimka
    /// </summary>
    protected Exception _e2;

    #region constructors

    public SimpleTest(string nazev) {
      _nazev = nazev;
      _ok = true;
      _htmlRes = new StringBuilder();
      _writeOkLines = false;
    }
    public SimpleTest(string nazev, bool writeOkLines) {
      _nazev = nazev;
      _ok = true;
      _htmlRes = new StringBuilder();
      _writeOkLines = writeOkLines;
    }

    #endregion constructor

    #region běžné porovnání EQ

    /// <summary>Zkontroluje, zda parametry si jsou reálně rovny. Pokud ne, člen _ok se nastaví na false.
    /// Pokud test je ok a _writeOkLines je true, vypíše se, že jsou si rovny. CPak uloží dojem v html do _htmlRes.
    /// </summary>
    public void Add(object normValue, object testValue) {
      AddFull(true, normValue, testValue, null);
    }
    /// <summary>Zkontroluje, zda parametry si jsou reálně rovny. Pokud ne, člen _ok se nastaví na false.
    /// Pokud test je ok a _writeOkLines je true, vypíše se, že jsou si rovny včetně zadané zprávy. CPak uloží dojem v html do _htmlRes.
    /// </summary>
    public void Add(object normValue, object testValue, string zprava) {
      AddFull(true, normValue, testValue, zprava);
    }

    /// <summary>Zkontroluje, zda parametry si jsou reálně nerovny. Pokud ne, člen _ok se nastaví na false.
    /// Pokud test je ok a _writeOkLines je true, vypíše se, že jsou si nerovny. CPak uloží dojem v html do _htmlRes.
    /// </summary>
    public void AddNonEqual(object normValue, object testValue) {
      AddFull(false, normValue, testValue, null);
    }
    /// <summary>Zkontroluje, zda parametry si jsou reálně nerovny. Pokud ne, člen _ok se nastaví na false.
    /// Pokud test je ok a _writeOkLines je true, vypíše se, že jsou si nerovny včetně zadané zprávy. CPak uloží dojem v html do _htmlRes.
    /// </summary>
    public void AddNonEqual(object normValue, object testValue, string zprava) {
      AddFull(false, normValue, testValue, zprava);
    }

    /// <summary>Vnitřní položky
    /// </summary>
    private void AddFull(bool result, object o1, object o2, string zprava) {
      if (zprava == null)
        zprava = "";
      // A non-empty message is padded with spaces, so "x" becomes " x " before the values; null
      // counts as empty.
      if (zprava != "")
        zprava = " " + zprava + " ";
      // Result chooses the mode: true expects TestUtils.Equals to hold, false expects it to fail.
      if (TestUtils.Equals(o1, o2) == result) {
        // Passing checks write nothing unless _writeOkLines is set, while failures are always
        // written.
        if (_writeOkLines) {
          _htmlRes.Append("<span style=\"color: #0f0\">ok</span>&nbsp;");
          _htmlRes.AppendFormat("{2}{0} : {1}<br />", o1, o2, zprava);
        }
      }
      else {
        // Once false, _ok is never set back to true in this instance.
        _ok = false;
        _htmlRes.Append("<span style=\"color: #f00\">err</span>&nbsp;");
        // Failures show values through ToDebugString and FormatText, while ok lines write the raw
        // values.
        _htmlRes.AppendFormat("<p>{2}</p><table><tr><td>{0}</td><td>{1}</td></tr></table>",
                              HtmlUtils.FormatText(TestUtils.ToDebugString(o1)),
                              HtmlUtils.FormatText(TestUtils.ToDebugString(o2)),
                              zprava);
      }
    }
    /// <summary>speciální test na čas
    /// </summary>
    public void AddNow(DateTime cas, int tolerance) {
      AddNow(cas, tolerance, null);
    }
    /// <summary>speciální test na čas
    /// </summary>
    public void AddNow(DateTime cas, int tolerance, string zprava) {
      // Passes when the time differs from now by less than tolerance ms in either direction. With
      // tolerance 200, 150 ms ago passes and exactly 200 ms fails.
      Add(true, Math.Abs((DateTime.Now - cas).TotalMilliseconds) < tolerance, zprava);
    }


    #endregion běžné porovnání

    #region test na výjimky

    /// <summary>Uloží dojem o testu na výjimky.
    /// </summary>
    public void AddException(Type e) {
      // Order of use: call this before the try, AddExceptionCatch in the catch, then
      // AddExceptionFinnaly in the finally. Clearing _e2 keeps an earlier exception out of the
      // check.
      _e1 = e;
      _e2 = null;
    }
    /// <summary>test do catche - přebere typ výjimky
    /// </summary>
    public void AddExceptionCatch(Exception e) {
      _e2 = e;
    }

    /// <summary>Provede test typu výjimek, ve finally
    /// </summary>
    public void AddExceptionFinnaly() {
      // Exact type names are compared, so a derived exception does not match its base type. With
      // nothing caught the actual side is "null" and the check fails.
      string a = _e1.ToString();
      string b = "null";
      if (_e2 != null)
        b = _e2.GetType().ToString();
      if (a == b) {
        if (_writeOkLines) {
          _htmlRes.Append("<span style=\"color: #0f0\">ok</span>&nbsp;");
          _htmlRes.AppendFormat("{0} : {1}<br />", a, b);
        }
      } else {
        _ok = false;
        _htmlRes.Append("<span style=\"color: #f00\">err</span>&nbsp;");
        _htmlRes.AppendFormat("{0} : {1}<br />", a, b);
      }
    }

    #endregion

    #region výsledek

    /// <summary>Vrací objekt TestResult objedluchající co probíhlo do okamžiku převzetí výsledkuak
    /// </summary>
    public TestResult GetResult() {
      // The header is built here so it shows the final _ok state.
      _htmlRes.Insert(0, String.Format("&nbsp;<br/><b>{1} {0}</b><br />", _nazev, TestUtils.ResString(_ok)));
      return new TestResult(_ok, _htmlRes.ToString());
    }

    #endregion

  } // class



} // namespace GalviRen
