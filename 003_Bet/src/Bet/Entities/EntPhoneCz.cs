using System.Text.RegularExpressions;

namespace Bet.Entities {
  /// <summary>České telefonní číslo: 9 číslic (první 2 až 9), volitelně s předvolbou +420 nebo 00420.</summary>
  public class EntPhoneCz {
    private static Regex rePhone = new Regex(@"^(?:(?:\+|00)420)?([2-9]\d{8})$");
    private Match _match;

    public EntPhoneCz(string value) {
      // Spaces, hyphens and slashes are removed before matching. A null value becomes "" and fails
      // the match.
      _match = rePhone.Match(value == null ? "" : Regex.Replace(value, @"[\s\-/]", ""));
    }

    public bool IsValid {
      get { return _match.Success; }
    }

    /// <summary>Číslo ve tvaru "+420 123 456 789".</summary>
    public string Formated {
      get {
        if (!IsValid)
          return null;
        // Group 1 holds the nine digits without any prefix. The output always gets "+420" in 3-3-3
        // groups, whether the input had "+420", "00420" or nothing.
        string n = _match.Groups[1].Value;
        return "+420 " + n.Substring(0, 3) + " " + n.Substring(3, 3) + " " + n.Substring(6);
      }
    }
  }
}
