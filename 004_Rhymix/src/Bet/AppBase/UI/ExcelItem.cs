/*
 * Excel export table cell that formats one bound value according to format. FormatContent tries
 * the format branches in order. A numeric branch writes the raw number to x:num with a dot decimal
 * separator, plus an mso-number-format style, so Excel keeps a typed value while Text holds the
 * displayed string. Values that match no branch fall through to the nula placeholder for zero or
 * empty values, then to plain ToString.
 */
using System;
using System.Web;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI
{
    /// <summary>
    /// Buňka radku tabulky pro export do Excelu.<br />
    /// Formát hodnoty určuje vlastnost format.
    /// </summary>
    public class ExcelItem : RpItemInternal
    {
        public ExFormats format { get; set; }
        public enum ExFormats
        {
            Default, Cena, CenaNula, CenaTisic, Doba, DobaDec2, Datum, Procento, ProcentoC1, Text
        }

        /// <summary>
        /// Zobrazenni pri nulové hodnotě.<br />
        /// 00:00 nebo 0,0 ji je možnost nastavit na '-' nebo jiný libovolný znak i?.
        /// </summary>
        public string nula { get; set; }
        /// <summary>
        /// The value is stored as an HTML attribute, and 1 is passed as the fallback when reading
        /// it.
        /// </summary>
        public int colspan
        {
            get
            {
                return getAtt("colspan").ToInt(1);
            }
            set
            {
                setAtt("colspan", value.ToString());
            }
        }
        /// <summary>
        /// Nastavuje css třídu pro zápornou hodnotu
        /// </summary>
        public string NegativeClass { get; set; }

        public ExcelItem() { tag = "td"; }

        protected override void FormatContent(object contentItem)
        {
            if (NegativeClass != null)
            {
                // ToDec is given 1 as its fallback, so a value it cannot convert never gets the
                // negative class.
                if (contentItem.ToDec(1) < 0 && NegativeClass!=null)
                {
                    CssUtils.AddClass(this,NegativeClass);
                }
            }
            if ((contentItem is decimal || contentItem is int))
            {
                if (format == ExFormats.Cena)
                {
                    // Replacing the comma turns a culture-formatted 1234,5 into 1234.5, which
                    // Excel reads as a number.
                    string xValue = contentItem.ToString().Replace(",", ".");
                    setAtt("x:num", xValue);
                    setAtt("style", "mso-number-format:Standard");
                    Text = FormatUtils.Format(contentItem, Formats.Cena, nula);
                    return;
                }
            }
            if ((contentItem is decimal || contentItem is int))
            {
                if (format == ExFormats.CenaNula)
                {
                    string cena = FormatUtils.Format(contentItem, Formats.Cena, "&nbsp;");
                    // When formatting returns just the placeholder, no x:num or style is written,
                    // so Excel shows an empty cell.
                    if (cena != "&nbsp;")
                    {
                        string xValue = contentItem.ToString().Replace(",", ".");
                        setAtt("x:num", xValue);
                        setAtt("style", "mso-number-format:Standard");
                    }
                    Text = cena;
                    return;
                }
            }
            if ((contentItem is decimal || contentItem is int))
            {
                if (format == ExFormats.CenaTisic)
                {
                    decimal val=contentItem.ToDec();
                    string xValue = val.ToString().Replace(",", ".");
                    setAtt("x:num", xValue);
                    // x:num keeps the full value while the custom format displays thousands. The
                    // text shows val/1000, so 25400 becomes 25.4 before Cena1 formatting.
                    setAtt("style", "mso-number-format:'0\\.0\\,'");
                    Text = FormatUtils.Format(val/1000, Formats.Cena1, nula);
                    return;
                }
            }
            if (contentItem is int && format == ExFormats.Doba)
            {
                decimal doba = contentItem.ToDec();
                // Minutes become a fraction of a day, which is how Excel stores times. For
                // example, 90/60/24 = 0.0625, which [h]:mm shows as 1:30 without wrapping past 24
                // hours.
                doba = doba / 60 / 24;
                setAtt("x:num", doba.ToString().Replace(",", "."));
                setAtt("style", "mso-number-format:\\[h\\]\\:mm");
                Text = FormatUtils.Format(contentItem, Formats.Doba, nula);
                return;
            }
            if (contentItem is int && format == ExFormats.DobaDec2)
            {
                // Minutes become decimal hours, so 90 gives 1.5.
                decimal hours2 = contentItem.ToDec()/60;
                string val2 = hours2.ToString().Replace(",", ".");
                setAtt("x:num", val2);
                setAtt("style", "mso-number-format:Standard");
                Text = FormatUtils.Format(hours2, Formats.Cena, nula);
                return;
            }
            else
            if ((contentItem is decimal || contentItem is int))
            {
                if (format == ExFormats.Procento)
                {
                    // The value is scaled by 100, so a fraction of 0.125 exports as 12.5 with the
                    // Standard format.
                    decimal val = contentItem.ToDec() * 100;
                    string xValue = val.ToString().Replace(",", ".");
                    setAtt("x:num", xValue);
                    setAtt("style", "mso-number-format:Standard");
                    Text = FormatUtils.Format(val, Formats.Cena, nula);
                    return;
                }
            }
            if ((contentItem is decimal || contentItem is int))
            {
                if (format == ExFormats.ProcentoC1)
                {
                    decimal val = contentItem.ToDec();
                    string xValue = val.ToString().Replace(",", ".");
                    setAtt("x:num", xValue);
                    // The cell keeps the fraction and Excel's 0.0% format scales it. Only the text
                    // is multiplied by hand, so 0.125 shows as 12.5%.
                    setAtt("style", "mso-number-format:'0\\.0%'");
                    if (val == 0 && nula != null) { Text = nula; return; }
                    else
                    {
                        Text = string.Format("{0:#,##0.0}%", (val * 100));
                        return;
                    }
                }
            }
            if (contentItem is DateTime && format == ExFormats.Datum)
            {
                DateTime val = ((DateTime)contentItem).Date;
                DateTime valNbase = new DateTime(1899, 12, 30);
                // Whole days since the base date give the Excel serial number. A date one day
                // after the base gives 1.
                string xValue = ((val.Date - valNbase).Days).ToString();
                // The serial value is skipped only for the application null date when nula is set;
                // in that case the placeholder is shown right-aligned.
                if ((val != Glob.Current.NullDate) || nula == null) 
                {
                    setAtt("x:num", xValue);
                    setAtt("style", "mso-number-format:'Short Date'");
                    Text = FormatUtils.Datum(val, this.nula);
                }
                else
                {
                    setAtt("class", "right");
                    Text = nula;
                }
                return;
            }
            if (format == ExFormats.Text)
            {
                // Text cells get the @ format, then continue to the generic handling below.
                setAtt("style", "mso-number-format:'\\@'");
            }
            if (nula != null && contentItem is int && ((int)contentItem) == 0)
            {
                Text = nula;
                return;
            }
            if (nula != null && contentItem is decimal && ((decimal)contentItem) == 0)
            {
                Text = nula;
                return;
            }

            // Null becomes an empty string, which the next step maps to nula when nula is set.
            if (contentItem == null) contentItem = "";
            string text = contentItem.ToString();
            if (text == "" && nula != null) text = nula;
            
            Text = text;
        }
        public void SetAsEmpty()
        {
            setAtt("x:num", null);
            setAtt("style", null);
            Text = "&nbsp;";
        }
    }
}
