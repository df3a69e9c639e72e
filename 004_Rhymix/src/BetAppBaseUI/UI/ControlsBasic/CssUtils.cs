/*
 * Adds, removes or toggles class names in a space-separated class string by parsing it into a
 * CssAttribute, changing it and joining it back. The IHtmlControl extension overloads read the
 * control's Class, run the matching string overload and assign the result back.
 */
using System.Collections.Generic;
using GalviRen;

namespace Bet.AppBase.UI {
  public static class CssUtils {

    public static string versionNumber { get; set; }

    [HasTest("T1")]
    public static string AddClass(string classList, string classes) {
      if (classes == null || classes == "") return classList;
      // An empty class list returns classes untouched, so AddClass("", "a a") yields "a a" without
      // the duplicate check that Add applies. Otherwise AddClass("a b", "b c") yields "a b c".
      if (classList == null || classList == "") return classes;
      CssAttribute css = new CssAttribute(classList);
      css.Add(classes);
      return css.GetValue();
    }

    public static string AddClass(string classList, string[] styles) {
      if (styles == null || styles.Length == 0) return classList;
      CssAttribute css = new CssAttribute(classList);
      css.Add(styles);
      return css.GetValue();
    }

    [HasTest("T2")]
    public static string RemoveClass(string classList, string classes) {
      if (classes == null || classes == "") return classList;
      // Null or empty lists come back as they were, with null staying null. For example,
      // RemoveClass("a b c", "b") yields "a c".
      if (classList == null || classList == "") return classList;
      CssAttribute css = new CssAttribute(classList);
      css.Remove(classes);
      return css.GetValue();
    }

    public static string RemoveClass(string classList, string[] styles) {
      if (classList == null || classList == "") return classList;
      if (styles == null || styles.Length == 0) return classList;
      CssAttribute css = new CssAttribute(classList);
      css.Remove(styles);
      return css.GetValue();
    }

    /// <summary>
    /// b picks the operation: true adds the classes and false removes them.
    /// </summary>
    public static string ToggleClass(string classList, string classes, bool b) {
      return b ? AddClass(classList, classes) : RemoveClass(classList, classes);
    }

    public static string ToggleClass(string classList, string[] classes, bool b) {
      return b ? AddClass(classList, classes) : RemoveClass(classList, classes);
    }

    /// <summary>
    /// On a Div, Class maps to the class attribute, so an empty result removes that attribute
    /// instead of writing class="".
    /// </summary>
    public static void AddClass(this IHtmlControl c, string classes) {
      c.Class = AddClass(c.Class, classes);
    }

    public static void AddClass(this IHtmlControl c, string[] classes) {
      c.Class = AddClass(c.Class, classes);
    }

    public static void RemoveClass(this IHtmlControl c, string classes) {
      c.Class = RemoveClass(c.Class, classes);
    }

    public static void RemoveClass(this IHtmlControl c, string[] classes) {
      c.Class = RemoveClass(c.Class, classes);
    }

    public static void ToggleClass(this IHtmlControl c, string classes, bool b) {
      c.Class = ToggleClass(c.Class, classes, b);
    }

    public static void ToggleClass(this IHtmlControl c, string[] classes, bool b) {
      c.Class = ToggleClass(c.Class, classes, b);
    }

  }
}
