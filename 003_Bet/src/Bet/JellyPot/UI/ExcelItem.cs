/*
 * Renders a CMS field value as one table cell for Excel, formatted by the field's CMS type.
 * Numbers and dates get an x:num attribute holding the raw value and an mso-number-format style,
 * so Excel reads them as numbers while the cell shows a display string. Text types are written as
 * plain strings. An empty result becomes a non-breaking space so the cell still renders.
 */
using System;
using System.Web.UI;

using Bet.JellyPot.CmsFieldTypes;
using GalviRen;


namespace Bet.JellyPot.UI
{
  public class ExcelItem : BaseItem, IContainerable
  {
    protected string _field;

    public string Tag
    {
      get { return _tag; }
      set { _tag = value; }
    }
    public string Field
    {
      get { return Conv.ToStringN(_field); }
      set { _field = value; }
    }

    protected override void SetContent()
    {
      IField field = null;
      field = ControlUtils.GetField(this, Field);

      object value = null;
      Language lang = LangControlUtils.GetLang(this);
      try
      {
        if (field.Type is CmsFieldTypes.BoolType)
        {
          value = field.RealValue(lang);
        }
        else if (field.Type is CmsFieldTypes.IntType)
        {
          // Int32.MinValue stands for no value and becomes an empty string; Decimal.MinValue is
          // handled the same way below.
          int x = (int)field.RealValue(lang);
          value = x == Int32.MinValue ? "" : (object)x;
        }
        else if (field.Type is CmsFieldTypes.DecimalType)
        {
          decimal x = (decimal)field.RealValue(lang);
          value = x == Decimal.MinValue ? "" : (object)x;
        }
        else if (field.Type is CmsFieldTypes.DateType)
        {
          value = field.RealValue(lang);
        }
        else if (field.Type is CmsFieldTypes.DateTimeType)
        {
          value = field.RealValue(lang);
        }
        else if (field.Type is CmsFieldTypes.SimpleTextType)
        {
          // Simple text is formatted first and then stripped of all HTML tags.
          value = GalviRen.HtmlUtils.RemoveAllTags(field.FormatedValue(lang));
        }
        else
        {
          value = field.Value(lang);
        }
      }
      catch (CmsFormatException x)
      {
        // Format errors are rethrown with the control's location added.
        throw new CmsFormatException(x, "{0} (Item in {1})", x.Message, ControlUtils.AspContainer(this));
      }

      _text = InnerFormat(value);

      // Whitespace-only output also becomes &nbsp;.
      if (_text == null || _text.Trim() == "")
        _text = "&nbsp;";
    }

    protected string InnerFormat(object o)
    {
      if (o is int || o is decimal)
      {
        // A comma decimal separator becomes a dot in both the attribute and the shown text, so
        // 12,5 becomes 12.5.
        string s = o.ToString().Replace(",", ".");
        setAtt("x:num", s);
        setAtt("style", "mso-number-format:Standard");
        return s;
      }
      else if (o is DateTime)
      {
        DateTime dt = (DateTime)o;
        // The day count from this base is the spreadsheet serial number: the base day gives 0 and
        // the next day gives 1. Both Date and DateTime fields reach this branch, and the time of
        // day is dropped.
        DateTime basedate = new DateTime(1899, 12, 30);

        string s = (dt.Date - basedate).Days.ToString();
        setAtt("x:num", s);
        setAtt("style", "mso-number-format:'Short Date'");
        return string.Format("{0:d.M.yyyy}", dt);
      }
      else
      {
        if (o == null)
          o = "";
        string s = o.ToString();
        return s;
      }
    }

    /**
     * Vypnuty format pro excel.
     **/
    public enum ExFormats
    {
      Default,
      Decimal,
      Datum,
      DatumCas
    }
  }
}
