/*
 * Static helpers that turn .NET values into SQL Server statement text and forward queries to an
 * IDbConn. The Q* methods build T-SQL literals. Strings become N'...' with doubled apostrophes.
 * Dates are clamped by VerifyDate into MinDate..MaxDate and printed in the yyyyMMdd family of
 * formats. Arrays become either a parenthesised list for IN or an XML <ROOT><ID id="..."/></ROOT>
 * document wrapped in NullableValue. The query methods only delegate to the connection passed in,
 * and logFile reads and writes DbConn's static log, so setting it affects every connection. The
 * Nullable overloads pair a value with a flag that is set when the value equals a chosen sentinel.
 */
using System;
using System.Text;
using System.Xml;
using System.Data;
using Bet.Xml;
using GalviRen;
using System.Linq;

namespace Bet.Database
{
    /// <summary>
    /// shared methods pro db connection
    /// </summary>
    public static class Db
    {
        /// <summary>
        /// blok transakci - bez explicitni tranasakce
        /// </summary>
        public static DefaultConnTransaction WithoutTran { get { return DefaultConnTransaction.Without; } }

        /// <summary>
        /// Blok transakci bude obalen logikou transakce
        /// </summary>
        public static DefaultConnTransaction WithTran { get { return DefaultConnTransaction.With; } }

        /// <summary>
        /// Read by QDate(DateTime, WithNullOption): WithNull makes DateTime.MinValue print as Null,
        /// while WithoutNull always prints a date.
        /// </summary>
        public static WithNullOption WithNull { get { return WithNullOption.WithNull; } }

        public static WithNullOption WithoutNull { get { return WithNullOption.WithoutNull; } }

        /// <summary>
        /// vraci maximum data vhodne pro baze-  "31.prosince 9999"
        /// </summary>
        public static DateTime MaxDate { get { return new DateTime(9999, 12, 31, 23, 59, 59, 0); } }

        /// <summary>
        /// vraci minimum data vhodne pro db
        /// </summary>
        public static DateTime MinDate { get { return new DateTime(1753, 1, 1, 0, 0, 0, 0); } }

        /// <summary>
        /// Forwards to DbConn's static log, so the value is shared by every DbConn and every
        /// SingleDbConnWithProp call; a null or undefined log turns SQL logging off.
        /// </summary>
        public static LogFile logFile { get { return DbConn.logFile; } set { DbConn.logFile = value; } }

        /// <summary>
        /// vykona sql prikaz bez navratu dat
        /// </summary>
        /// <param name="SQLprikaz"></param>
        public static void RunSQL(IDbConn cn, string SQLprikaz)
        {
            // Runs on the caller's connection, so any open transaction and the logging setting
            // come from that IDbConn.
            cn.RunSQL(SQLprikaz);
        }

        /// <summary>
        /// vrací první sloupec prvního rádku ( pokud existuje)
        /// </summary>
        /// <param name="cn"></param>
        /// <param name="SQLprikaz"></param>
        /// <returns></returns>
        public static object GetValue(IDbConn cn, string SQLprikaz)
        {
            // With DbConn this is ExecuteScalar, which gives null when there are no rows and
            // DBNull.Value when the first cell is SQL NULL.
            return cn.GetValue(SQLprikaz);
        }

        public static T[] GetColumn<T>(IDbConn cn, string SQLprikaz)
        {
            return cn.GetColumn<T>(SQLprikaz);
        }

        public static T[] GetColumn<T>(IDbConn cn, string SQLprikaz, IDbConn.ColItemConverter<T> converse)
        {
            // With DbConn, a null converter selects a built-in Conv conversion for int, long,
            // decimal, string, DateTime and bool, and throws ArgumentNullException for any other
            // T.
            return cn.GetColumn<T>(SQLprikaz, converse);
        }

        /// <summary>
        /// vraci prvni datovy radek (pokud existuje)
        /// </summary>
        /// <param name="cn"></param>
        /// <param name="SQLprikaz"></param>
        /// <returns></returns>
        public static DataRow GetDataRow(IDbConn cn, string SQLprikaz)
        {
            return cn.GetDataRow(SQLprikaz);
        }

        /// <summary>
        /// vrati pole radku 
        /// </summary>
        /// <param name="cn"></param>
        /// <param name="SQLprikaz"></param>
        /// <returns></returns>
        public static DataRow[] GetDataRows(IDbConn cn, string SQLprikaz)
        {
            return cn.GetDataRows(SQLprikaz);
        }

        /// <summary>
        /// vrati datovou tabulku
        /// </summary>
        /// <param name="cn"></param>
        /// <param name="SQLprikaz"></param>
        /// <returns></returns>
        public static DataTable GetDataTable(IDbConn cn, String SQLprikaz)
        {
            return cn.GetDataTable(SQLprikaz);
        }

        /// <summary>
        /// vrati dataset
        /// </summary>
        /// <param name="cn"></param>
        /// <param name="SQLprikaz"></param>
        /// <returns></returns>
        public static DataSet GetDataSet(IDbConn cn, String SQLprikaz)
        {
            return cn.GetDataSet(SQLprikaz);
        }

        /// <summary>
        /// vrati XmlDataElement- ROOT element
        /// </summary>
        /// <param name="cn"></param>
        /// <param name="SQLprikaz"></param>
        /// <returns></returns>
        public static XmlElement GetXmlDataElement(IDbConn cn, string SQLprikaz)
        {
            // With DbConn the underlying XML has a <data> root holding the concatenated
            // first-column text of all result rows.
            return (XmlElement)cn.GetXmlDataElement(SQLprikaz);
        }

        /// <summary>
        /// vraci retezec 'Null' nebo 'normalni' string v sql zpusobu s apostrofama
        /// </summary>
        /// <param name="retezec"></param>
        /// <returns></returns>
        public static string Qstring(string retezec)
        {
            // Null input yields the bare keyword Null so it can go into SQL unquoted. Otherwise
            // apostrophes are doubled and the N prefix makes a Unicode literal, e.g. it's becomes
            // N'it''s'.
            string result = "Null";
            if (retezec != null)
            {
                result = "N'" + retezec.Replace("'", "''") + "'";
            }
            return result;
        }

        public static string QArray(string[] pole)
        {
            // Null or empty arrays give (Null), which keeps an IN clause syntactically valid and
            // matches no rows. Otherwise each item goes through Qstring, e.g. {"a", null} becomes
            // (N'a', Null).
            string result = "(Null)";
            if (pole != null && pole.Length > 0)
            {
                result = "(" + string.Join(", ", pole.Select<string, string>(p => Qstring(p)).ToArray()) + ")";
            }
            return result;
        }

        [HasTest("T18")]
        public static string QLikeEscape(string s)
        {
            if (s == null)
            { return null; }

            // Turns _, %, [ and ] into one-character bracket classes for a T-SQL LIKE pattern. $
            // is first rewritten to $1 so the temporary markers $2 and $3, which stand for [ and
            // ], can't collide with user text; user text $2 becomes $12 and returns to $2 at the
            // end. Brackets are replaced before _ and %, so the brackets added for those are not
            // escaped again. Example: a_b[c] becomes a_b$2c$3, then a[_]b$2c$3, then a[_]b[[]c[]].
            // Null input gives null.
            return s
            .Replace("$", "$1")
            .Replace("[", "$2")
            .Replace("]", "$3")
            .Replace("_", "[_]")
            .Replace("%", "[%]")
            .Replace("$3", "[]]")
            .Replace("$2", "[[]")
            .Replace("$1", "$")
            ;
        }

        /// <summary>
        /// vraci '1' nebo '0'
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static string QBool(bool b)
        {
            // 1 and 0 are the SQL bit literals for true and false.
            string result = "0";
            if (b) { result = "1"; }
            return result;
        }

        /// <summary>
        /// prevadi na format 112- same day,  113- datum i cas 
        /// </summary>
        /// <param name="datum"></param>
        public static string QDate(DateTime datum)
        {
            string sResult = null;
            // Clamping comes first, so DateTime.MinValue prints as the MinDate day. The format
            // then follows the value: exactly midnight prints only yyyyMMdd, whole seconds add
            // HH:mm:ss, and any milliseconds add .fff, always inside apostrophes.
            DateTime validDat = VerifyDate(datum);
            if (validDat.TimeOfDay == TimeSpan.Zero) //day-only
            { sResult = string.Format("'{0:yyyyMMdd}'", validDat); }
            else if (validDat.Millisecond == 0) //full datetime
            { sResult = string.Format("'{0:yyyyMMdd HH:mm:ss}'", validDat); }
            else //datum s milisekundama
            { sResult = string.Format("'{0:yyyyMMdd HH:mm:ss.fff}'", validDat); }
            return sResult;
        }

        public static string QDate(DateTime datum, WithNullOption withNull)
        {
            if (withNull == WithNullOption.WithoutNull) { return QDate(datum); }
            // WithNull uses DateTime.MinValue as the sentinel. The comparison below runs before
            // VerifyDate, so MinValue becomes Null instead of being clamped up to MinDate.
            return QDate(datum, DateTime.MinValue);
        }

        public static string QDate(DateTime datum, DateTime nullDate)
        {
            // Exact equality is used: a value one tick away from nullDate is printed as a date.
            if (datum == nullDate) { return "Null"; }
            return QDate(datum);
        }

        /// <summary>
        /// prevadi na format 112- same day,  113- datum i cas 
        /// </summary>
        /// <param name="datum"></param>
        public static string QXmlDate(DateTime datum)
        {
            string sResult = null;
            // Same clamping and three formats as QDate but without apostrophes, as the DateTime
            // QXmlArray overloads need for attribute values.
            DateTime validDat = VerifyDate(datum);
            if (validDat.TimeOfDay == TimeSpan.Zero) //day-only
            { sResult = string.Format("{0:yyyyMMdd}", validDat); }
            else if (validDat.Millisecond == 0) //full datetime
            { sResult = string.Format("{0:yyyyMMdd HH:mm:ss}", validDat); }
            else //datum s milisekundama
            { sResult = string.Format("{0:yyyyMMdd HH:mm:ss.fff}", validDat); }
            return sResult;
        }

        /// <summary>
        /// vraci decimal ve stringu ve vhodnem formatu- aby se nevnesla anomalie  tecka. nebo carka.
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static string QDec(decimal d)
        {
            // A fresh NumberFormatInfo does not depend on the thread culture, and its decimal
            // separator is set to a point. So 1234.5m prints as 1234.5 even where the culture
            // would use a comma, and the default format adds no group separators.
            System.Globalization.NumberFormatInfo numInf = new System.Globalization.NumberFormatInfo();
            numInf.NumberDecimalSeparator = ".";
            return d.ToString(numInf);
        }

        /// <summary>
        /// jenom dlouhý form pro konzistenci
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static string QInt(int i)
        {
            return i.ToString();
        }

        public static string QLong(long l)
        {
            return l.ToString();
        }

        public static string QArray(int[] pole)
        {
            // Null or empty gives (Null); otherwise values are joined by comma and space, e.g. {1,
            // 2, 3} gives (1, 2, 3).
            string result = "(Null)";
            if (pole != null && pole.Length > 0)
            {
                result = "(" + string.Join(", ", pole.Select<int, string>(p => p.ToString()).ToArray()) + ")";
            }
            return result;
        }

        /// <summary>
        /// prevede pole LongInt do vhodneho stringu pro a "IN" prikaz
        /// </summary>
        /// <param name="pole"></param>
        /// <returns></returns>
        public static string QArray(long[] pole)
        {
            // Same shape as the int overload; long values are written unquoted.
            string result = "(Null)";
            if (pole != null && pole.Length > 0)
            {
                result = "(" + string.Join(", ", pole.Select<long, string>(p => p.ToString()).ToArray()) + ")";
            }
            return result;
        }

        [HasTest("T1")]
        public static NullableValue QXmlArray(int[] ids)
        {
            // A null array maps to NullableValue.Null, but an empty array still yields a non-null
            // <ROOT></ROOT> document.
            if (ids == null)
            {
                return NullableValue.Null;
            }
            // Example: {5, 7} gives <ROOT><ID id="5" /><ID id="7" /></ROOT>.
            StringBuilder sb = new StringBuilder();
            sb.Append("<ROOT>");
            for (int i = 0; i < ids.Length; i++)
            {
                sb.AppendFormat("<ID id=\"{0}\" />", ids[i]);
            }
            sb.Append("</ROOT>");
            // The false flag marks the built XML as a real value, never as null.
            return new NullableValue(sb.ToString(), false);
        }

        [HasTest("T3")]
        public static NullableValue QXmlArray(long[] ids)
        {
            if (ids == null)
            {
                return NullableValue.Null;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<ROOT>");
            for (int i = 0; i < ids.Length; i++)
            {
                sb.AppendFormat("<ID id=\"{0}\" />", ids[i]);
            }
            sb.Append("</ROOT>");
            return new NullableValue(sb.ToString(), false);
        }

        [HasTest("T5")]
        public static NullableValue QXmlArray(string[] s)
        {
            if (s == null)
            {
                return NullableValue.Null;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<ROOT>");
            for (int i = 0; i < s.Length; i++)
            {
                // Each string goes through XmlUtils.CodeEntities before it is placed inside the
                // double-quoted id attribute.
                sb.AppendFormat("<ID id=\"{0}\" />", XmlUtils.CodeEntities(s[i]));
            }
            sb.Append("</ROOT>");
            return new NullableValue(sb.ToString(), false);
        }

        public static NullableValue QXmlArray(DateTime[] d)
        {
            if (d == null)
            {
                return NullableValue.Null;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<ROOT>");
            for (int i = 0; i < d.Length; i++)
            {
                // QXmlDate clamps and formats each date, so ids carry no apostrophes.
                sb.AppendFormat("<ID id=\"{0}\" />", QXmlDate(d[i]));
            }
            sb.Append("</ROOT>");
            return new NullableValue(sb.ToString(), false);
        }

        [HasTest("T2")]
        public static NullableValue QXmlArrayWithOrder(int[] ids)
        {
            if (ids == null)
            {
                return NullableValue.Null;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<ROOT>");
            for (int i = 0; i < ids.Length; i++)
            {
                // auto records each element's zero-based position, so the input order can be
                // recovered from the XML. Example: {5, 7} gives <ID id="5" auto="0" /><ID id="7"
                // auto="1" />.
                sb.AppendFormat("<ID id=\"{0}\" auto=\"{1}\" />", ids[i], i);
            }
            sb.Append("</ROOT>");
            return new NullableValue(sb.ToString(), false);
        }

        [HasTest("T4")]
        public static NullableValue QXmlArrayWithOrder(long[] ids)
        {
            if (ids == null)
            {
                return NullableValue.Null;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<ROOT>");
            for (int i = 0; i < ids.Length; i++)
            {
                // Same layout as the int overload, with long values in id.
                sb.AppendFormat("<ID id=\"{0}\" auto=\"{1}\" />", ids[i], i);
            }
            sb.Append("</ROOT>");
            return new NullableValue(sb.ToString(), false);
        }

        [HasTest("T6")]
        public static NullableValue QXmlArrayWithOrder(string[] s)
        {
            if (s == null)
            {
                return NullableValue.Null;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<ROOT>");
            for (int i = 0; i < s.Length; i++)
            {
                // Strings are coded by XmlUtils.CodeEntities as in QXmlArray(string[]), and auto
                // still holds the array index.
                sb.AppendFormat("<ID id=\"{0}\" auto=\"{1}\" />", XmlUtils.CodeEntities(s[i]), i);
            }
            sb.Append("</ROOT>");
            return new NullableValue(sb.ToString(), false);
        }

        public static NullableValue QXmlArrayWithOrder(DateTime[] d)
        {
            if (d == null)
            {
                return NullableValue.Null;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<ROOT>");
            for (int i = 0; i < d.Length; i++)
            {
                // Dates pass through QXmlDate, and auto holds the array index.
                sb.AppendFormat("<ID id=\"{0}\" auto=\"{1}\" />", QXmlDate(d[i]), i);
            }
            sb.Append("</ROOT>");
            return new NullableValue(sb.ToString(), false);
        }

        /// <summary>
        /// qimage
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static string QImage(byte[] b)
        {
            if (b != null)
            {
                // The capacity equals the output length: two hex digits per byte plus the 0x
                // prefix. Bytes {0x0A, 0xFF} give 0x0aff, an empty array gives just 0x, and null
                // gives Null.
                StringBuilder res = new StringBuilder(b.Length * 2 + 2);
                res.Append("0x");
                foreach (byte b1 in b)
                {
                    res.AppendFormat("{0:x2}", b1);
                }
                return res.ToString();
            }
            return "Null";
        }

        #region --- NullableValue ---

        public static NullableValue Nullable(int value)
        {
            // Zero is the default sentinel: Nullable(0) is flagged as null, while Nullable(5) is
            // not.
            return new NullableValue(value, (value == 0));
        }

        public static NullableValue Nullable(int value, int nullValue)
        {
            // The flag is set when value equals the caller's sentinel, e.g. Nullable(-1, -1) is
            // null.
            return new NullableValue(value, (value == nullValue));
        }

        public static NullableValue Nullable(long value)
        {
            return new NullableValue(value, (value == 0));
        }

        public static NullableValue Nullable(long value, long nullValue)
        {
            return new NullableValue(value, (value == nullValue));
        }

        public static NullableValue Nullable(decimal value)
        {
            // Compared with 0m, so 0.00m also counts as null because decimal equality ignores
            // scale.
            return new NullableValue(value, value == 0m);
        }

        public static NullableValue Nullable(decimal value, decimal nullValue)
        {
            return new NullableValue(value, value == nullValue);
        }

        public static NullableValue Nullable(DateTime value, DateTime nullValue)
        {
            // There is no single-argument DateTime overload, so the sentinel, such as
            // DateTime.MinValue, must be passed explicitly.
            return new NullableValue(value, value == nullValue);
        }

        public static NullableValue Nullable(string value)
        {
            // Only a null reference is flagged; an empty string stays a value, unlike in
            // NullableEmpty.
            return new NullableValue(value, value == null);
        }

        public static NullableValue Nullable(string value, string nullValue)
        {
            // string == compares contents, so any text equal to nullValue is flagged, and a null
            // value matches a null sentinel.
            return new NullableValue(value, value == nullValue);
        }

        public static NullableValue NullableEmpty(string value)
        {
            // Whitespace-only text also counts as null: "  " trims to an empty string and is
            // flagged. The null test comes first, so Trim is never called on null.
            return new NullableValue(value, value == null || value.Trim() == "");
        }

        /// <summary>
        /// Each read builds a new instance holding 0 with the null flag set.
        /// </summary>
        public static NullableValue Null { get { return new NullableValue(0, true); } }

        #endregion

        /// <summary>
        /// metoda overi platnost data podle rozmezi v datab.
        /// </summary>
        /// <param name="dat"></param>
        /// <returns></returns>
        public static DateTime VerifyDate(DateTime dat)
        {
            // Clamps into the range MinDate..MaxDate. DateTime.MinValue becomes MinDate, and
            // anything after MaxDate, such as its last second plus 500 ms, becomes MaxDate.
            if (dat < MinDate) dat = MinDate;
            if (dat > MaxDate) dat = MaxDate;
            return dat;
        }
    }


}
