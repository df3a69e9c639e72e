using System.Text.RegularExpressions;

namespace Bet.Entities {
  /// <summary>České poštovní směrovací číslo (PSČ): 5 číslic, první 1 až 7, zapisuje se "123 45".</summary>
  public class EntPsc {
    private static Regex rePsc = new Regex(@"^[1-7]\d{4}$");
    private string _value;

    public EntPsc(string value) {
      // Whitespace is removed, so "123 45" and "12345" are both valid. A null value becomes "" and
      // is invalid.
      _value = value == null ? "" : Regex.Replace(value, @"\s", "");
    }

    public bool IsValid {
      get { return rePsc.IsMatch(_value); }
    }

    /// <summary>PSČ ve tvaru "123 45".</summary>
    public string Formated {
      // Puts a space after the third digit. Returns null when the value is invalid.
      get { return IsValid ? _value.Substring(0, 3) + " " + _value.Substring(3) : null; }
    }
  }
}
