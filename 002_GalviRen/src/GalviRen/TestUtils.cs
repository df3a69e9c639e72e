using System;
using System.Collections;
using System.Collections.Generic;

namespace GalviRen {
  /// <summary>Pomocné metody jednoduchých testů (SimpleTest)
  /// </summary>
  public static class TestUtils {

    /// <summary>Zda jsou hodnoty reálně rovny: kolekce (mimo řetězce) se porovnávají po prvcích
    /// </summary>
    public static new bool Equals(object o1, object o2) {
      // Strings are left out so they compare as whole values. Other sequences compare item by item
      // and recursively, in order, so int[] {1,2} equals a List<int> {1,2}.
      if (o1 is IEnumerable e1 && o2 is IEnumerable e2 && !(o1 is string) && !(o2 is string)) {
        IEnumerator i1 = e1.GetEnumerator(), i2 = e2.GetEnumerator();
        while (true) {
          bool n1 = i1.MoveNext(), n2 = i2.MoveNext();
          // One sequence ran out before the other, so the lengths differ.
          if (n1 != n2) return false;
          if (!n1) return true;
          if (!Equals(i1.Current, i2.Current)) return false;
        }
      }
      return object.Equals(o1, o2);
    }

    /// <summary>Textová podoba hodnoty pro výpis testu
    /// </summary>
    public static string ToDebugString(object o) {
      if (o == null) return "null";
      // Strings are quoted and are tested before IEnumerable, so new object[] {"a", null, 1} gives
      // ["a", null, 1].
      if (o is string) return "\"" + o + "\"";
      if (o is IEnumerable e) {
        List<string> items = new List<string>();
        foreach (object i in e) items.Add(ToDebugString(i));
        return "[" + string.Join(", ", items.ToArray()) + "]";
      }
      return o.ToString();
    }

    /// <summary>Výsledek testu jako html
    /// </summary>
    public static string ResString(bool ok) {
      return ok ? "<span style=\"color: #0f0\">ok</span>" : "<span style=\"color: #f00\">err</span>";
    }
  }
}
