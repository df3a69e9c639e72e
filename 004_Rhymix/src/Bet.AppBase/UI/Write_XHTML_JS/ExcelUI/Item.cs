/*
 * Formats one bound value as a SpreadsheetML cell. _tags[0] is the Data element, which gets
 * ss:Type, and _tags[1] is the Cell element, which gets the style, column index and merge span.
 * FormatContent first lets the Null and nula replacements take over. Otherwise it picks a branch
 * by the value's runtime type and the chosen format, writing numbers with a dot and dates in ISO
 * form. Every path ends in WriteAditionalAtts, directly or through ZapisNulu, so Class, columnIdx
 * and colspan apply to replacement text too.
 */
using System;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.AppBase.ExcelUI
{
  public class Item : ExRpItemInternal
  {
    /// <summary>
    /// A format that does not fit the value's runtime type falls through to text; e.g. an int with
    /// Datum is written as a string.
    /// </summary>
    public enum ExFormats
    {
      Default,
      Cena,
      Cena0,
      CenaTisic,
      Cislo,
      CisloBezMezer,
      CisloPevne3,
      Procento,
      Procento1,
      Datum,
      Cas,
      CasDo,
      DatumCasHms,
      Doba,
      DobaDec2,
      Text
    }
    public ExFormats format { get; set; }
    public string Class { get; set; }
    public int columnIdx { get; set; }
    /// <summary>
    /// Replacement text for a value that counts as zero or empty for the current format. When null,
    /// zeros are formatted normally.
    /// </summary>
    public string nula { get; set; }
    /// <summary>
    /// Replacement text for null content. When unset, a null value becomes an empty text cell.
    /// </summary>
    public string Null { get; set; }
    /// <summary>
    /// Number of columns the cell should cover; 1 or less means no merge.
    /// </summary>
    public int colspan { get; set; }
    /// <summary>
    /// Comma-separated expressions; each one that evaluates to false shrinks the span by one
    /// column.
    /// </summary>
    public string colspanWhen { get; set; }
    /// <summary>
    /// Data is passed before Cell, so the Data element is rendered inside the Cell.
    /// </summary>
    public Item()
      : base("Data", "Cell")
    {
    }
    override protected void FormatContent(object contentItem)
    {
      // The null and zero replacements run first and end the formatting when they apply, because
      // ZapisNulu already writes the type, the style and the extra attributes.
      if (this.FormatujNullHodnotu(contentItem))
        return;
      if (this.FormatujNulovouHodnotu(contentItem))
        return;
      // Cena accepts decimal or int, while Default matches decimal only. Under a culture with a
      // decimal comma, 1234.5m gives "1234,5", which is written as "1234.5".
      if ((contentItem is decimal || contentItem is int) && format == ExFormats.Cena ||
        (contentItem is decimal && format == ExFormats.Default))
      {
        decimal d = Conv.ToDec(contentItem);
        var str = d.ToString().Replace(",", ".");
        this._tags[0].setAtt("ss:Type", "Number");
        this._tags[1].setAtt("ss:StyleID", "descislo2");
        this.text = str;
      }
      else if ((contentItem is decimal || contentItem is int) && format == ExFormats.Cena0)
      {
        decimal d = Conv.ToDec(contentItem);
        var str = d.ToString().Replace(",", ".");
        this._tags[0].setAtt("ss:Type", "Number");
        this._tags[1].setAtt("ss:StyleID", "descislo0");
        this.text = str;
      }
      else if ((contentItem is decimal || contentItem is int) && format == ExFormats.CenaTisic)
      {
        // Divides by a thousand, so 2500 becomes 2.5 before formatting.
        decimal d = Conv.ToDec(contentItem) / 1000;
        var str = d.ToString().Replace(",", ".");
        this._tags[0].setAtt("ss:Type", "Number");
        this._tags[1].setAtt("ss:StyleID", "descislo1");
        this.text = str;
      }
      else if ((contentItem is int && format == ExFormats.Cislo ||
        contentItem is int && format == ExFormats.Default))
      {
        var str = contentItem.ToString().Replace(",", ".");
        this._tags[0].setAtt("ss:Type", "Number");
        this._tags[1].setAtt("ss:StyleID", "descislo0");
        this.text = str;
      }
      else if ((contentItem is int && format == ExFormats.CisloBezMezer))
      {
        var str = contentItem.ToString().Replace(",", ".");
        this._tags[0].setAtt("ss:Type", "Number");
        this._tags[1].setAtt("ss:StyleID", "cislo");
        this.text = str;
      }
      else if ((contentItem is int && format == ExFormats.CisloPevne3))
      {
        var str = contentItem.ToString().Replace(",", ".");
        this._tags[0].setAtt("ss:Type", "Number");
        this._tags[1].setAtt("ss:StyleID", "cisloPevne3");
        this.text = str;
      }
      else if ((contentItem is decimal || contentItem is int) && format == ExFormats.Procento)
      {
        decimal d = Conv.ToDec(contentItem);
        var str = d.ToString().Replace(",", ".");
        this._tags[0].setAtt("ss:Type", "Number");
        this._tags[1].setAtt("ss:StyleID", "procento2");
        this.text = str;
      }
      else if ((contentItem is decimal || contentItem is int) && format == ExFormats.Procento1)
      {
        decimal d = Conv.ToDec(contentItem);
        var str = d.ToString().Replace(",", ".");
        this._tags[0].setAtt("ss:Type", "Number");
        this._tags[1].setAtt("ss:StyleID", "procento1");
        this.text = str;
      }
      else if ((contentItem is DateTime && format == ExFormats.Datum ||
        contentItem is DateTime && format == ExFormats.Default))
      {
        var dt = (DateTime)contentItem;
        // Dates before 1900-01-01 cannot be Excel date values, so they are written as text in the
        // CZdate form instead.
        if (dt >= new DateTime(1900, 1, 1))
        {
          string str = dt.ToString("yyyy-MM-dd");
          this._tags[0].setAtt("ss:Type", "DateTime");
          this._tags[1].setAtt("ss:StyleID", "datum2");
          this.text = str;
        }
        else // musim tam dat radsi string
        {
          this._tags[0].setAtt("ss:Type", "String");
          this._tags[1].setAtt("ss:StyleID", "text");
          this.text = DateUtils.CZdate(dt);
        }
      }
      else if ((contentItem is DateTime && format == ExFormats.DatumCasHms))
      {
        var dt = (DateTime)contentItem;
        if (dt >= new DateTime(1900, 1, 1))
        {
          // Date and time in the ISO form that SpreadsheetML DateTime data uses.
          string str = dt.ToString("yyyy-MM-ddTHH:mm:ss");
          this._tags[0].setAtt("ss:Type", "DateTime");
          this._tags[1].setAtt("ss:StyleID", "datumCasHms");
          this.text = str;
        }
        else // musim tam dat radsi string
        {
          this._tags[0].setAtt("ss:Type", "String");
          this._tags[1].setAtt("ss:StyleID", "text");
          // Text form for early dates: day, month, year and time, e.g. 5. 3. 1899 14:05:00.
          this.text = String.Format("{0:d'. 'M'. 'yyyy H:mm:ss}", dt);
        }
      }
      else if (((contentItem is DateTime || contentItem is TimeSpan) &&
        (format == ExFormats.Cas || format == ExFormats.CasDo) ||
        (contentItem is TimeSpan && format == ExFormats.Default)))
      {
        // TimeSpans are added to Excel's day-zero base 1899-12-31, so 8:30 becomes
        // 1899-12-31T08:30:00 and is shown as a time under the cas style. A DateTime keeps its
        // full date.
        string str = null;
        var type = "DateTime";
        if (contentItem is DateTime)
        {
          str = ((DateTime)contentItem).ToString("yyyy-MM-ddTHH:mm:ss");
        }
        else if (contentItem is TimeSpan)
        {
          var ts = (TimeSpan)contentItem;
          // For CasDo, an end time of exactly one day is written as the string "24:00", because
          // the base date plus one day would read as 00:00 of the next day.
          if (format == ExFormats.CasDo && ts == TimeSpan.FromDays(1))
          {
            str = "24:00";
            type = "String";
          }
          else
          {
            DateTime dt = new DateTime(1899, 12, 31, 0, 0, 0);
            dt += ts;
            str = dt.ToString("yyyy-MM-ddTHH:mm:ss");
          }
        }
        this._tags[0].setAtt("ss:Type", type);
        this._tags[1].setAtt("ss:StyleID", "cas");
        this.text = str;
      }
      else if ((contentItem is int || contentItem is decimal) &&
        format == ExFormats.Doba)
      {
        // Doba treats the number as minutes added to the same base, e.g. 90 gives
        // 1899-12-31T01:30:00 under the doba style.
        DateTime dt = new DateTime(1899, 12, 31, 0, 0, 0);
        dt = dt.AddMinutes((double)Conv.ToDec(contentItem));
        string str = dt.ToString("yyyy-MM-ddTHH:mm:ss");
        this._tags[0].setAtt("ss:Type", "DateTime");
        this._tags[1].setAtt("ss:StyleID", "doba");
        this.text = str;
      }
      else if ((contentItem is int || contentItem is decimal) &&
        format == ExFormats.DobaDec2)
      {
        // Converts minutes to hours as a decimal number, e.g. 90 becomes 1.5.
        decimal d = Conv.ToDec(contentItem) / 60;
        var str = d.ToString().Replace(",", ".");
        this._tags[0].setAtt("ss:Type", "Number");
        this._tags[1].setAtt("ss:StyleID", "descislo2");
        this.text = str;
      }
      else if (format == ExFormats.Text)
      {
        FormatAsText(contentItem);
      }
      else
      {
        FormatAsText(contentItem);
      }
      // Runs after every type branch, so Class overrides the style chosen above and the column
      // index and merge are added.
      WriteAditionalAtts();

    }
    /// <summary>
    /// Writes the value as a String cell with style text, or textZlom when it holds a line break.
    /// Null content gives an empty string.
    /// </summary>
    protected void FormatAsText(object contentItem)
    {
      string str = "";
      string styleId = "text";
      if (contentItem != null)
      {
        str = contentItem.ToString();
        /// magie pro prevod znaku z nemeckeho alphabetu
        str = GalviRen.XmlUtils.ToXml(str);
        /// Replace zalomeni radku
        /// cokoliv otoceny zalomenim radku v excelu
        /// vypada na dve radky, takze nutim excelu, 
        /// aby zalomil radek
        /// Dalsi peckarna: kdyz dam <Data ss:Type="String"></Data>
        /// a tam ma byt novy radek ("&#10;"), tak md to proste 
        /// ignoruje, ale kdyz tam ten typ nedam, tak to chce
        /// string a ON funguje
        str = str.Replace("\r\n", "\n").Replace('\r', '\n');
        if (str.Contains("\n")) styleId = "textZlom";
        // Line breaks become the &#10; character reference. Render writes text without further
        // escaping, so the reference reaches the XML unchanged. E.g. "a\r\nb" becomes "a&#10;b"
        // with style textZlom.
        str = str.Replace("\n", "&#10;");
      }
      this._tags[0].setAtt("ss:Type", "String");
      this._tags[1].setAtt("ss:StyleID", styleId);
      this.text = str;
      
    }
    protected void WriteAditionalAtts()
    {
      // A non-empty Class replaces whatever style ID the formatting chose.
      if (!Strings.IsNullOrEmpty(this.Class))
          this._tags[1].setAtt("ss:StyleID", this.Class);
      // ss:Index sets the cell's column explicitly, so cells can skip columns; a value of 0 or
      // less leaves it out.
      if (columnIdx > 0)
        this._tags[1].setAtt("ss:Index", columnIdx.ToString());
      if (this.colspan > 1)
      {
        var span = colspan;
        // E.g. colspan 3 with colspanWhen "a, b", where a is false, gives span 2 and
        // ss:MergeAcross 1, so the cell covers two columns.
        if (!Strings.IsNullEmptyOrWhite(this.colspanWhen))
        {
          var cont = ControlUtils.AspContainer(this);
          foreach (var s1 in Strings.SplitAndTrim(this.colspanWhen, ","))
          {
            var b = Conv.ToBool(Intro.PropertyObject(s1, cont));
            if (!b) span--;
          }
        }
        // MergeAcross counts the columns beyond the first, hence span - 1.
        if (span > 1)
          this._tags[1].setAtt("ss:MergeAcross", (span -1).ToString());
      }
    }
    protected bool FormatujNullHodnotu(object contentItem)
    {
      // A null Null property disables this step, so null content goes on to the zero check and the
      // format branches.
      if (contentItem == null && this.Null != null)
      {
        ZapisNulu(this.Null);
        return true;
      }
      return false;
    }
    /// <summary>
    /// Decides whether the value counts as empty for its format: a zero decimal or int,
    /// DateTime.MinValue or the application's NullDate, a zero TimeSpan, or an empty string. Only
    /// the formats listed with each type qualify; e.g. an int with Doba counts, a decimal with Doba
    /// does not. Nothing happens when nula is null.
    /// </summary>
    protected bool FormatujNulovouHodnotu(object contentItem)
    {
      if (nula == null)
        return false;
      bool zapisNulu = false;
      if (contentItem is decimal &&
        IsFormat(ExFormats.Cena, ExFormats.Cena0, ExFormats.CenaTisic,
        ExFormats.Cislo, ExFormats.CisloBezMezer, ExFormats.CisloPevne3,
        ExFormats.Procento, ExFormats.Procento1, ExFormats.Default))
      {
        if (Conv.ToDec(contentItem) == 0) zapisNulu = true;
      }
      else if (contentItem is int &&
        IsFormat(ExFormats.Cena, ExFormats.Cena0, ExFormats.CenaTisic,
        ExFormats.Cislo, ExFormats.CisloBezMezer, ExFormats.CisloPevne3,
        ExFormats.Procento, ExFormats.Procento1, ExFormats.Doba,
        ExFormats.DobaDec2, ExFormats.Default))
      {
        if (Conv.ToInt(contentItem) == 0) zapisNulu = true;
      }
      else if (contentItem is DateTime &&
        IsFormat(ExFormats.Cas, ExFormats.Datum, ExFormats.DatumCasHms,
        ExFormats.Default))
      {
        var dt = (DateTime) contentItem;
        if (dt == DateTime.MinValue) zapisNulu = true;
        if (dt == Glob.Current.NullDate) zapisNulu = true;
      }
      else if (contentItem is TimeSpan && IsFormat(
        ExFormats.Cas, ExFormats.Default))
      {
        if ((TimeSpan)contentItem == TimeSpan.Zero)
          zapisNulu = true;
      }
      else if (contentItem is string && IsFormat(
        ExFormats.Text, ExFormats.Default) && ((string)contentItem).IsNullOrEmpty())
      {
        zapisNulu = true;
      }

      if (zapisNulu)
        this.ZapisNulu(this.nula);
      return zapisNulu;
    }

    /// <summary>
    /// Replacement text is always typed String. Numeric, date and time formats get the style right,
    /// and all other formats get text.
    /// </summary>
    protected void ZapisNulu(string content)
    {
      this._tags[0].setAtt("ss:Type", "String");
      if (IsFormat(ExFormats.Cena, ExFormats.Cena0, ExFormats.CenaTisic,
      ExFormats.Cislo, ExFormats.CisloBezMezer, ExFormats.CisloPevne3,
      ExFormats.Procento, ExFormats.Procento1, ExFormats.Cas, ExFormats.Datum, ExFormats.DatumCasHms,ExFormats.Doba,
      ExFormats.DobaDec2
        ))
        this._tags[1].setAtt("ss:StyleID", "right");
      else
        this._tags[1].setAtt("ss:StyleID", "text");
      this.text = content;
      // Extra attributes are applied here because FormatContent returns right after a replacement.
      this.WriteAditionalAtts();
    }

    /// <summary>
    /// True when the item's format is any of the given values.
    /// </summary>
    protected bool IsFormat(params ExFormats[] formats)
    {
      foreach (var f in formats)
        if (this.format == f)
          return true;
      return false;
    }
  }
}
