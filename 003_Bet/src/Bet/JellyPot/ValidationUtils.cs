/*
 * Validates and normalizes form input by validation type, and encodes values into field-type
 * storage formats. IsInputValid returns the verdict and can rewrite the input by reference into a
 * canonical form. Dates are rewritten as Czech dates, and postal codes, company IDs and Czech
 * phone numbers in their formatted value. EncodedValue then turns numeric and date input into the
 * encodings of IntType, DecimalType and DateType. VerifyValidationData checks configuration ahead
 * of time, and only for the RegExp type.
 */
using System;
using System.Text.RegularExpressions;

using Bet.JellyPot.CmsFieldTypes;
using Bet.Entities;
using GalviRen;

namespace Bet.JellyPot {
    public static class ValidationUtils {
    internal const string NotValidStyle = "notValid";

    /// <summary>
    /// Compiling vData is the check; any exception from the Regex constructor becomes a
    /// validation-data error for control cName.
    /// </summary>
    internal static void VerifyValidationData(string cName, ref ErrCol errs, ValidationType vType, string vData) {
      if (vType == ValidationType.RegExp) {
        try {
          Regex re = new Regex(vData);
        } catch {
          errs.Add("Atribut validateData controlu *{0}* obsahuje syntakticky nesprávné hodnoty ({1}). ", cName, "Zadaný výraz není platným regulárním výrazem.");
        }
      }
    }

    /// <summary>
    /// Discards any normalization, since the ref overload writes only to the local copy.
    /// </summary>
    [HasTest("T1")]
    public static bool IsInputValid(ValidationType vType, string vData, string inputData) {
      return IsInputValid(vType, vData, ref inputData);
    }

    /// <summary>
    /// Validation types not handled here leave isValid false, so unknown types reject all input.
    /// </summary>
    public static bool IsInputValid(ValidationType vType, string vData, ref string inputData) {
      bool isValid = false;

      if (vType == ValidationType.None) {
        isValid = true;
      } else if (vType == ValidationType.NotEmpty) {
        isValid = !IsEmpty(inputData);
      } else if (vType == ValidationType.Int) {
        // int.MinValue is the parse-failure sentinel, so a value equal to it counts as not an
        // integer.
        isValid = Conv.ToInt(inputData,int.MinValue)!=int.MinValue;
      } else if (vType == ValidationType.IntOrEmpty) {
        isValid = IsEmpty(inputData) || Conv.ToInt(inputData, int.MinValue)!=int.MinValue;
      } else if (vType == ValidationType.Decimal) {
        isValid = Conv.ToDec(inputData, decimal.MinValue) != decimal.MinValue;
      } else if (vType == ValidationType.DecimalOrEmpty) {
        isValid = IsEmpty(inputData) || Conv.ToDec(inputData, decimal.MinValue) != decimal.MinValue;
      } else if (vType == ValidationType.Date) {

        // Plain integers are rejected before date parsing. Accepted dates are rewritten in CZdate
        // format, so the caller receives one canonical spelling.
        isValid = !IsNumber(inputData) && Conv.CzDateToDate(inputData, DateTime.MinValue) != DateTime.MinValue;
        if (isValid) {
          inputData = DateUtils.CZdate(Conv.CzDateToDate(inputData, DateTime.MinValue));
        }
      } else if (vType == ValidationType.DateOrEmpty) {

        isValid = IsEmpty(inputData) || (!IsNumber(inputData) && Conv.CzDateToDate(inputData, DateTime.MinValue) != DateTime.MinValue);
        if (isValid) {
          // Empty input is normalized to "", not left as whitespace or null.
          inputData = IsEmpty(inputData) ? "" : DateUtils.CZdate(Conv.CzDateToDate(inputData, DateTime.MinValue));
        }

      } else if (vType == ValidationType.Email) {
        isValid = inputData != null && Strings.IsEmail(inputData);
      } else if (vType == ValidationType.EmailOrEmpty) {
        isValid = IsEmpty(inputData) || Strings.IsEmail(inputData);
      } else if (vType == ValidationType.RegExp) {
        Regex re = new Regex(vData);
        isValid = re.IsMatch(inputData);
      } else if (vType == ValidationType.Psc) {
        EntPsc psc = new EntPsc(inputData);
        isValid = psc.IsValid;
        if (isValid) {
          inputData = psc.Formated;
        }
      } else if (vType == ValidationType.PscOrEmpty) {
        if (IsEmpty(inputData)) {
          isValid = true;
          inputData = "";
        } else {
          EntPsc psc = new EntPsc(inputData);
          isValid = psc.IsValid;
          if (isValid) {
            inputData = psc.Formated;
          }
        }
      } else if (vType == ValidationType.Ico) {
        EntIco ico = new EntIco(inputData);
        isValid = ico.IsValid;
        if (isValid) {
          inputData = ico.Value;
        }
      } else if (vType == ValidationType.IcoOrEmpty) {
        if (IsEmpty(inputData)) {
          isValid = true;
          inputData = "";
        } else {
          EntIco ico = new EntIco(inputData);
          isValid = ico.IsValid;
          if (isValid) {
            inputData = ico.Value;
          }
        }
      } else if (vType == ValidationType.Telefon) {
        EntPhoneCz telefon = new EntPhoneCz(inputData);
        isValid = telefon.IsValid;
        if (isValid) {
          inputData = telefon.Formated;
        }
      } else if (vType == ValidationType.TelefonOrEmpty) {
        if (IsEmpty(inputData)) {
          isValid = true;
          inputData = "";
        } else {
          EntPhoneCz telefon = new EntPhoneCz(inputData);
          isValid = telefon.IsValid;
          if (isValid) {
            inputData = telefon.Formated;
          }
        }
      }
      return isValid;
    }

    /// <summary>
    /// Expects input already accepted by IsInputValid. Unparsable Int input encodes 0, and
    /// unparsable Decimal or Date input encodes the MinValue sentinel. Other validation types
    /// return the input unchanged.
    /// </summary>
    public static string EncodedValue(ValidationType vType, string vData, string inputData) {
      string retVal = inputData;
      if (vType == ValidationType.Int) {
        retVal = IntType.Encode(Conv.ToInt(inputData,0));
      }
      else if (vType == ValidationType.IntOrEmpty) {
        retVal = IsEmpty(inputData) ? "" :  IntType.Encode(Conv.ToInt(inputData,0));
      } else if (vType == ValidationType.Decimal) {
        decimal val = Conv.ToDec(inputData, decimal.MinValue);
        retVal = DecimalType.Encode(val);
      } else if (vType == ValidationType.DecimalOrEmpty) {
        retVal = IsEmpty(inputData) ? "" : DecimalType.Encode(Conv.ToDec(inputData, decimal.MinValue));
      } else if (vType == ValidationType.Date) {
        DateTime val = Conv.CzDateToDate(inputData, DateTime.MinValue);
        retVal = DateType.Encode(val);
      } else if (vType == ValidationType.DateOrEmpty) {
        retVal = IsEmpty(inputData) ? "" : DateType.Encode(Conv.CzDateToDate(inputData, DateTime.MinValue));
      } 
      return retVal;
    }

    private static bool IsEmpty(string s) {
      // Whitespace-only strings count as empty.
      return s == null || s.Trim() == "";
    }

    private static bool IsNumber(string s) {
      return Conv.ToInt(s, int.MinValue) != int.MinValue;
    }

  }
}
