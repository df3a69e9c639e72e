using System;

namespace GalviRen {
  /// <summary>Nese dvojici int - string
  /// </summary>
  [Serializable()]
  public struct TextIValue {
    public int value;
    public string text;

    public TextIValue(string text, int value) {
      this.value = value;
      this.text = text;
    }
  } // struct TextIValue

  /// <summary>Kolekce položek typu TextIValue
  /// </summary>
  [Serializable()]
  public class TextIValueCol: IACol<TextIValue> {
    /// <summary>Přídá do kolekce další uzel
    /// </summary>
    public void Add(TextIValue v) {
      _al.Add(v);
    }
    /// <summary>Přídá do kolekce další uzel
    /// </summary>
    public void Add(string text, int value) {
      _al.Add(new TextIValue(text, value));
    }

    public TextIValueCol() {
      _al = new System.Collections.Generic.List<TextIValue>();
    }
  } // class


} // namespace GalviRen
