using System.Text.RegularExpressions;

namespace Bet.Entities {
  /// <summary>Identifikační číslo osoby (IČO): 8 číslic, poslední je kontrolní (modulo 11).</summary>
  public class EntIco {
    private static Regex reIco = new Regex(@"^\d{1,8}$");
    private string _value;

    public EntIco(string value) {
      _value = value == null ? "" : Regex.Replace(value, @"\s", "");
      // kratší IČO se doplňuje nulami zleva
      if (reIco.IsMatch(_value))
        _value = _value.PadLeft(8, '0');
    }

    public bool IsValid {
      get {
        // The length is checked again because input longer than 8 digits, or with non-digits, is
        // never padded.
        if (_value.Length != 8 || !reIco.IsMatch(_value))
          return false;
        // váhy 8..2 pro prvních 7 číslic, kontrolní číslice = (11 - součet mod 11) mod 10
        int sum = 0;
        for (int i = 0; i < 7; i++)
          sum += (_value[i] - '0') * (8 - i);
        // Worked example: for 12345679 the first seven digits give 8+14+18+20+20+18+14 = 112. 112
        // % 11 = 2, (11-2) % 10 = 9, and 9 matches the last digit.
        int check = (11 - sum % 11) % 10;
        return _value[7] - '0' == check;
      }
    }

    /// <summary>IČO jako 8 číslic.</summary>
    public string Value {
      get { return IsValid ? _value : null; }
    }
  }
}
