/*
 * Validation helpers for form controls. Each check computes a boolean from the control's value or
 * its own validity flags. It then passes the result and a message to a MarkAsValid overload. That
 * overload adds or removes the "badInput" CSS class and, on failure, sets the control's title to
 * the message. The result is returned unchanged, so callers can combine several checks. List
 * pickers are marked through their own MarkAsValid method instead of the class and title.
 */
using GalviRen;
using System.Web;
using Text = Bet.AppBase.UI.TxtUtils;

namespace Bet.AppBase.UI {
  public static class Valide {

    /// <summary>
    /// Each message is looked up through AppBaseText on every access, using a resource key and the
    /// inline text as fallback. Messages with {0} and {1} are filled by string.Format at the call
    /// site.
    /// </summary>
    static string txtNotEmpty {
      get { return Text.AppBaseText("AppBase/Validation/NotEmpty", "Pole musí být vyplněno."); }
    }
    static string txtLPNotEmpty {
      get { return Text.AppBaseText("AppBase/Validation/LPNotEmpty", "Musí být vybrána alespoň jedna položka."); }
    }
    static string txtLength {
      get { return Text.AppBaseText("AppBase/Validation/Length", "Text nemůže být být delší než {0} znaků (nyní má {1} znaků)."); }
    }
    static string txtIsInt {
      get { return Text.AppBaseText("AppBase/Validation/IsInt", "Pole musí být vyplněno celým číslem."); }
    }
    static string txtIsDec {
      get { return Text.AppBaseText("AppBase/Validation/IsDec", "Pole musí být vyplněno číslem."); }
    }
    static string txtNotEqual {
      get { return Text.AppBaseText("AppBase/Validation/NotEqual", "Vyberte prosím hodnotu."); }
    }
    static string txtIsEmail {
      get { return Text.AppBaseText("AppBase/Validation/IsEmail", "Pole musí obsahovat smysluplnou mailovou adresu."); }
    }
    static string txtRange {
      get { return Text.AppBaseText("AppBase/Validation/Range", "Pole musí být vyplněno číslem v rozsahu {0} až {1} včetně."); }
    }
    static string txtIsPwdMatch {
      get { return Text.AppBaseText("AppBase/Validation/IsPwdMatch", ""); }
    }
    static string txtBadDate {
      get { return Text.AppBaseText("AppBase/Validation/BadDate", "V poli musí být datum ve tvaru d/m/rrrr nebo pole musí zůstat prázdné."); }
    }
    static string txtBadDate2 {
      get { return Text.AppBaseText("AppBase/Validation/BadDate2", "V poli musí být datum ve tvaru d/m/rrrr."); }
    }
    static string txtBadDuration {
      get { return Text.AppBaseText("AppBase/Validation/BadDuration", "V poli musí být hodnota, která reprezentuje dobu (celé číslo v minutách nebo ve tvaru h:mm)."); }
    }
    static string txtBadTime {
      get { return Text.AppBaseText("AppBase/Validation/BadTime", "V poli musí být čas ve tvaru h:mm."); }
    }
    static string txtBadPrice {
      get { return Text.AppBaseText("AppBase/Validation/BadPrice", "V poli musí být desetinné číslo."); }
    }

    // povinne vyplnena polozka, povinny vyber
    public static bool NotEmpty(Input c) {
      // Emptiness is whatever the control's isEmpty reports, not a test made here.
      bool isValid = !c.isEmpty;
      return MarkAsValid(c, isValid, txtNotEmpty);
    }
    public static bool NotEmpty(JInput c) {
      bool isValid = !c.isEmpty;
      return MarkAsValid(c, isValid, txtNotEmpty);
    }
    public static bool NotEmpty(TextArea c) {
      bool isValid = !c.isEmpty;
      return MarkAsValid(c, isValid, txtNotEmpty);
    }

    /// <summary>
    /// List pickers use the selection message rather than the text-field one.
    /// </summary>
    public static bool NotEmpty(ListPicker c) {
      bool isValid = !c.isEmpty;
      return MarkAsValid(c, isValid, txtLPNotEmpty);
    }
    public static bool NotEmpty(ListPickerLong c) {
      bool isValid = !c.isEmpty;
      return MarkAsValid(c, isValid, txtLPNotEmpty);
    }
    public static bool NotEmpty(ListPickerString c) {
      bool isValid = !c.isEmpty;
      return MarkAsValid(c, isValid, txtLPNotEmpty);
    }
    public static bool NotEmpty(ListPicker c, bool allwaysMarkAsValid) {
      // Uses the non-short-circuit |. When allwaysMarkAsValid is true, the picker is marked valid
      // and true is returned even with nothing selected.
      bool isValid = !c.isEmpty | allwaysMarkAsValid;
      return MarkAsValid(c, isValid, txtLPNotEmpty);
    }
    public static bool NotEmpty(ListPickerLong c, bool allwaysMarkAsValid) {
      bool isValid = !c.isEmpty | allwaysMarkAsValid;
      return MarkAsValid(c, isValid, txtLPNotEmpty);
    }
    public static bool NotEmpty(ListPickerString c, bool allwaysMarkAsValid) {
      bool isValid = !c.isEmpty | allwaysMarkAsValid;
      return MarkAsValid(c, isValid, txtLPNotEmpty);
    }

    // neprazdny text s urcitou delkou
    public static bool NotEmptyAndLength(Input c, int maxLength) {
      // err is set by the helper only on failure, so the empty initial value is never shown as a
      // title.
      string err = "";
      bool result = NotEmptyAndLength(c.Value, maxLength, out err);
      return MarkAsValid(c, result, err);
    }

    public static bool NotEmptyAndLength(TextArea c, int maxLength) {
      string err = "";
      bool result = NotEmptyAndLength(c.Value, maxLength, out err);
      return MarkAsValid(c, result, err);
    }

    public static bool NotEmptyAndLength(JInput c, int maxLength) {
      string err = "";
      bool result = NotEmptyAndLength(c.Value, maxLength, out err);
      return MarkAsValid(c, result, err);
    }

    /// <summary>
    /// Whitespace-only text counts as empty, and the length test runs only for non-empty text.
    /// Length is not trimmed, so padding counts: with maxLength 10, "hello world!" (12 chars) fails
    /// with a message citing 10 and 12.
    /// </summary>
    static bool NotEmptyAndLength(string v, int maxLength, out string err) {
      bool isValid = true;
      err = "";
      if (Strings.IsNullEmptyOrWhite(v)) {
        isValid = false;
        err = txtNotEmpty;
      }
      else if (v.Length > maxLength) {
        isValid = false;
        err = string.Format(txtLength, maxLength, v.Length);
      }
      return isValid;
    }

    // test delky bez kontroly neprazdnosti
    public static bool LengthOrEmpty(Input c, int maxLength) {
      // Empty text passes here. The message is formatted on every call but becomes the title only
      // when the length test fails.
      string value = c.Value.ToStringN();
      bool isValid = value.Length <= maxLength;
      return MarkAsValid(c, isValid, string.Format(txtLength, maxLength, value.Length));
    }
    public static bool LengthOrEmpty(JInput c, int maxLength) {
      string value = c.Value.ToStringN();
      bool isValid = value.Length <= maxLength;
      return MarkAsValid(c, isValid, string.Format(txtLength, maxLength, value.Length));
    }

    // neprazdny int
    public static bool IsInt(Input c) {
      // The && makes IsInt run only on non-empty text. Empty text fails with the same integer
      // message.
      bool isValid = !c.isEmpty && c.Value.IsInt();
      return MarkAsValid(c, isValid, txtIsInt);
    }
    public static bool IsInt(JInput c) {
      bool isValid = !c.isEmpty && c.Value.IsInt();
      return MarkAsValid(c, isValid, txtIsInt);
    }

    // int nebo prazdny retezec
    public static bool IsIntOrEmpty(Input c) {
      // The OrEmpty variants accept an empty field and parse only when something was entered.
      bool isValid = c.isEmpty || c.Value.IsInt();
      return MarkAsValid(c, isValid, txtIsInt);
    }
    public static bool IsIntOrEmpty(JInput c) {
      bool isValid = c.isEmpty || c.Value.IsInt();
      return MarkAsValid(c, isValid, txtIsInt);
    }

    // neprazdny decimal
    public static bool IsDec(Input c) {
      // Same pattern as IsInt, but with decimal parsing and its own message.
      bool isValid = !c.isEmpty && c.Value.IsDec();
      return MarkAsValid(c, isValid, txtIsDec);
    }
    public static bool IsDec(JInput c) {
      bool isValid = !c.isEmpty && c.Value.IsDec();
      return MarkAsValid(c, isValid, txtIsDec);
    }

    // decimal nebo prazdny retezec
    public static bool IsDecOrEmpty(Input c) {
      bool isValid = c.isEmpty || c.Value.IsDec();
      return MarkAsValid(c, isValid, txtIsDec);
    }
    public static bool IsDecOrEmpty(JInput c) {
      bool isValid = c.isEmpty || c.Value.IsDec();
      return MarkAsValid(c, isValid, txtIsDec);
    }

    // neprayny mail
    public static bool IsEmail(Input c) {
      // The value is trimmed only for the test, so surrounding spaces pass while the control's
      // text keeps them.
      bool isValid = !c.isEmpty && c.Value.Trim().IsEmail();
      return MarkAsValid(c, isValid, txtIsEmail);
    }
    public static bool IsEmailOrEmpty(Input c) {
      bool isValid = c.isEmpty || c.Value.Trim().IsEmail();
      return MarkAsValid(c, isValid, txtIsEmail);
    }

    // int v daném intervalu
    public static bool Range(Input c, int loLimit, int hiLimit) {
      // There is no separate emptiness check, so the outcome rests on IsInt and IsInInterval
      // alone. With limits 1 and 10, the failure title names 1 and 10.
      bool isValid = c.Value.IsInt() && c.Value.ToInt().IsInInterval(loLimit, hiLimit);
      return MarkAsValid(c, isValid, string.Format(txtRange, loLimit, hiLimit));
    }

    public static bool IsPwdMatch(Input c1, Input c2) {
      bool isValid = true;
      // &= always evaluates both calls, so both fields get their empty or filled mark even when
      // the first is empty.
      isValid &= NotEmpty(c1);
      isValid &= NotEmpty(c2);
      if (isValid) {
        // Both values are trimmed and compared case-sensitively. Only the second field is
        // re-marked on mismatch, and the first keeps the mark NotEmpty gave it.
        isValid = Strings.Compare(c1.Value.Trim(), c2.Value.Trim(), Case.Senzitive);
        MarkAsValid(c2, isValid, txtIsPwdMatch);
      }
      return isValid;
    }

    // u select listu nesmi byt vybrana hodnota s danou value
    public static bool NotEqual(Select c, int value) {
      // Rejects one specific numeric selection, for example a placeholder option value passed in
      // by the caller.
      bool isValid = c.Value != value;
      return MarkAsValid(c, isValid, txtNotEqual);
    }
    public static bool NotEqual(JSelect c, int value) {
      bool isValid = c.Value != value;
      return MarkAsValid(c, isValid, txtNotEqual);
    }
    public static bool NotEqual(JLongSelect c, long value) {
      bool isValid = c.Value != value;
      return MarkAsValid(c, isValid, txtNotEqual);
    }

    // datum ma povolen opravdove validni tvar a pole ne musí byt prazdne
    public static bool IsValid(Datum c) {
      // Validity comes from the date control's own isValid. The strict form uses the message
      // without the "may stay empty" wording.
      bool isValid = c.isValid;
      return MarkAsValid(c, isValid, txtBadDate2);
    }
    public static bool IsValidOrEmpty(Datum c) {
      // An empty date passes, and the failure text then says the field may be left empty.
      bool isValid = c.isValid || c.isEmpty;
      return MarkAsValid(c, isValid, txtBadDate);
    }

    public static bool IsValid(DatumN c) {
      bool isValid = c.isValid;
      return MarkAsValid(c, isValid, txtBadDate2);
    }
    public static bool IsValidOrEmpty(DatumN c) {
      bool isValid = c.isValid || c.isEmpty;
      return MarkAsValid(c, isValid, txtBadDate);
    }

    /// <summary>
    /// Duration, time and price controls follow the same pattern, each with its own message.
    /// </summary>
    public static bool IsValid(Doba c) {
      bool isValid = c.isValid;
      return MarkAsValid(c, isValid, txtBadDuration);
    }
    public static bool IsValidOrEmpty(Doba c) {
      bool isValid = c.isValid || c.isEmpty;
      return MarkAsValid(c, isValid, txtBadDuration);
    }

    public static bool IsValid(Cas c) {
      bool isValid = c.isValid;
      return MarkAsValid(c, isValid, txtBadTime);
    }
    public static bool IsValidOrEmpty(Cas c) {
      bool isValid = c.isValid || c.isEmpty;
      return MarkAsValid(c, isValid, txtBadTime);
    }

    /// <summary>
    /// The price control uses the decimal-number message for both its strict and its OrEmpty check.
    /// </summary>
    public static bool IsValid(Cena c) {
      bool isValid = c.isValid;
      return MarkAsValid(c, isValid, txtBadPrice);
    }
    public static bool IsValidOrEmpty(Cena c) {
      bool isValid = c.isValid || c.isEmpty;
      return MarkAsValid(c, isValid, txtBadPrice);
    }

    // funkce pro oznaceni controlu
    public static bool MarkAsValid(Input c) {
      // The one-argument overloads clear the error class. Because the result is true, they leave
      // the title as it is.
      return MarkAsValid(c, true, "");
    }
    public static bool MarkAsValid(Input c, bool result, string errMsg) {
      // Only the class is recomputed on success; the title is written just when the result is
      // false, so an earlier error title is not replaced here.
      c.CssClass = MarkAsValid(c.CssClass, result);
      if (!result) c.title = errMsg;
      return result;
    }

    public static bool MarkAsValid(JInput c) {
      return MarkAsValid(c, true, "");
    }
    public static bool MarkAsValid(JInput c, bool result, string errMsg) {
      c.CssClass = MarkAsValid(c.CssClass, result);
      if (!result) c.title = errMsg;
      return result;
    }

    /// <summary>
    /// Select, text-area, date and Div overloads repeat the same class-and-title logic, one per
    /// control type.
    /// </summary>
    public static bool MarkAsValid(Select c) {
      return MarkAsValid(c, true, "");
    }
    public static bool MarkAsValid(Select c, bool result, string errMsg) {
      c.CssClass = MarkAsValid(c.CssClass, result);
      if (!result) c.title = errMsg;
      return result;
    }

    public static bool MarkAsValid(StringSelect c) {
      return MarkAsValid(c, true, "");
    }
    public static bool MarkAsValid(StringSelect c, bool result, string errMsg) {
      c.CssClass = MarkAsValid(c.CssClass, result);
      if (!result) c.title = errMsg;
      return result;
    }

    public static bool MarkAsValid(JSelect c) {
      return MarkAsValid(c, true, "");
    }
    public static bool MarkAsValid(JSelect c, bool result, string errMsg) {
      c.CssClass = MarkAsValid(c.CssClass, result);
      if (!result) c.title = errMsg;
      return result;
    }

    public static bool MarkAsValid(JLongSelect c) {
      return MarkAsValid(c, true, "");
    }
    public static bool MarkAsValid(JLongSelect c, bool result, string errMsg) {
      c.CssClass = MarkAsValid(c.CssClass, result);
      if (!result) c.title = errMsg;
      return result;
    }
    public static bool MarkAsValid(JStringSelect c) {
      return MarkAsValid(c, true, "");
    }
    public static bool MarkAsValid(JStringSelect c, bool result, string errMsg) {
      c.CssClass = MarkAsValid(c.CssClass, result);
      if (!result) c.title = errMsg;
      return result;
    }

    public static bool MarkAsValid(TextArea c) {
      return MarkAsValid(c, true, "");
    }
    public static bool MarkAsValid(TextArea c, bool result, string errMsg) {
      c.CssClass = MarkAsValid(c.CssClass, result);
      if (!result) c.title = errMsg;
      return result;
    }

    public static bool MarkAsValid(Datum c) {
      return MarkAsValid(c, true, "");
    }
    public static bool MarkAsValid(Datum c, bool result, string errMsg) {
      c.CssClass = MarkAsValid(c.CssClass, result);
      if (!result) c.title = errMsg;
      return result;
    }

    public static bool MarkAsValid(Div c) {
      return MarkAsValid(c, true, "");
    }
    public static bool MarkAsValid(Div c, bool result, string errMsg) {
      c.CssClass = MarkAsValid(c.CssClass, result);
      if (!result) c.title = errMsg;
      return result;
    }

    public static bool MarkAsValid(ListPicker c) {
      return MarkAsValid(c, true, "");
    }
    public static bool MarkAsValid(ListPicker c, bool result, string errMsg) {
      // Pickers apply the result and message themselves, so no class or title is set here.
      c.MarkAsValid(result, errMsg);
      return result;
    }
    public static bool MarkAsValid(ListPickerLong c) {
      return MarkAsValid(c, true, "");
    }
    public static bool MarkAsValid(ListPickerLong c, bool result, string errMsg) {
      c.MarkAsValid(result, errMsg);
      return result;
    }
    public static bool MarkAsValid(ListPickerString c) {
      return MarkAsValid(c, true, "");
    }
    public static bool MarkAsValid(ListPickerString c, bool result, string errMsg) {
      c.MarkAsValid(result, errMsg);
      return result;
    }

    /// <summary>
    /// Shared by the control overloads. It removes "badInput" from the class list when the result
    /// is true and adds it when false, with CssUtils doing the string editing.
    /// </summary>
    static string MarkAsValid(string cssNames, bool result) {
      const string badInput = "badInput";
      return result ? CssUtils.RemoveClass(cssNames, badInput) : CssUtils.AddClass(cssNames, badInput);
    }

  }
}
