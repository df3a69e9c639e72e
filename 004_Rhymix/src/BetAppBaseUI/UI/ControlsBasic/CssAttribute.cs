/*
 * Holds an ordered list of CSS class names, parsed from a space-separated string or an array, and
 * turns it back into the joined string or a class="..." attribute. Implicit conversions let a
 * string stand in for a CssAttribute and back. Add skips names that are already present, while the
 * constructors keep the list as given, duplicates included.
 */
using System;
using System.Collections.Generic;
using GalviRen;

namespace Bet.AppBase.UI {
  public class CssAttribute {

    List<string> _cls;

    public int Count { get { return _cls.Count; } }

    public CssAttribute() {
      _cls = new List<string>();
    }

    public CssAttribute(string styleList) {
      if (styleList == null || styleList == "")
        _cls = new List<string>();
      else {
        // Splitting on single spaces leaves empty strings where spaces repeat, so "a  b" gives
        // "a", "", "b"; the RemoveAll("") call targets those entries.
        _cls = new List<string>(styleList.Split(' '));
        _cls.RemoveAll("");
      }
    }

    public CssAttribute(string[] styles) {
      if (styles == null)
        _cls = new List<string>();
      else
        _cls = new List<string>(styles);
    }

    public void Clear() {
      _cls.Clear();
    }

    public static implicit operator CssAttribute(string styleList) {
      return new CssAttribute(styleList);
    }

    public static implicit operator string(CssAttribute css) {
      return css.GetValue();
    }

    public void Add(string styleList) {
      if (styleList == null || styleList == "")
        return;
      List<string> arr = new List<string>(styleList.Split(' '));
      arr.RemoveAll("");
      foreach (string cl in arr) {
        if (!_cls.Contains(cl))
          _cls.Add(cl);
      }
    }

    public void Add(string[] styles) {
      if (styles == null)
        return;
      foreach (var cl in styles) {
        if (!_cls.Contains(cl))
          _cls.Add(cl);
      }
    }

    public void Remove(string styleList) {
      if (styleList == null || styleList == "")
        return;
      List<string> arr = new List<string>(styleList.Split(' '));
      arr.RemoveAll("");
      foreach (string cl in arr) {
        _cls.Remove(cl);
      }
    }

    public void Remove(string[] styles) {
      if (styles == null)
        return;
      foreach (var cl in styles) {
        _cls.Remove(cl);
      }
    }

    public override string ToString() {
      return GetValue();
    }

    public string GetValue() {
      return string.Join(" ", _cls.ToArray());
    }

    public string Render() {
      return Render(true);
    }

    /// <summary>
    /// Returns "" when there are no classes. Otherwise classes a and b give ' class="a b"', with
    /// the leading space only when withInitialSpace is true.
    /// </summary>
    public string Render(bool withInitialSpace) {
      string css = "";
      if (Count > 0) {
        css = GetValue();
        css = string.Format(@"class=""{0}""", css);
        if (withInitialSpace) css = " " + css;
      }
      return css;
    }

  }
}
