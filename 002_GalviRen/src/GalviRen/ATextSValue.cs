using System;

namespace GalviRen {
  /// <summary>Nese dvojici string - string
  /// </summary>
  [Serializable()]
  public struct TextSValue {
    public string value;
    public string text;

    public TextSValue(string text, string value) {
      this.value = value;
      this.text = text;
    }
  } // struct TextSValue

  /// <summary>Kolekce položek typu TextSValue
  /// </summary>
  [Serializable()]
  public class TextSValueCol: IACol<TextSValue> {
    /// <summary>Přídá do kolekce další uzel
    /// </summary>
    public void Add(TextSValue v) {
      _al.Add(v);
    }
    /// <summary>Přídá do kolekce další uzel
    /// </summary>
    public void Add(string text, string value) {
      _al.Add(new TextSValue(text, value));
    }

    public TextSValueCol() {
      _al = new System.Collections.Generic.List<TextSValue>();
    }
  } // class
} // namespace GalviRen
