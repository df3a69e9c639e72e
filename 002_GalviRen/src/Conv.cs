using System;
using System.Xml;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Globalization;
using Bet.Xml;

namespace GalviRen {
	/// <summary>
	/// Static metody na konverze menezi typy 
	/// </summary>
	public static class Conv {
		#region ToBool
		/// <summary>
		/// Nacte z object boolean, defaultni hodnota je false
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static bool ToBool(this object o) {
			return ToBool(o, false);
		}

		/// <summary>
		/// Nacte z object boolean
		/// </summary>
		/// <param name="o"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		[HasTest("TestToBool")]
		public static bool ToBool(this object o, bool defaultValue) {
			if(o == null) return defaultValue;
			if(o is DBNull) return defaultValue;
			bool b = defaultValue;
			// The cast succeeds only for a boxed bool; every other type lands in the catch.
			try { b = (bool)o; }
			catch {
				if(o != null && o is string) {
					string s = (string)o;
					// Only "true", "false", "1" and "0" are recognised through Strings.Compare;
					// any other text keeps defaultValue.
					if(Strings.Compare(s, "false", Case.Insenzitive)) {
						b = false;
					} else if(Strings.Compare(s, "true", Case.Insenzitive)) {
						b = true;
					} else if(Strings.Compare(s, "0", Case.Insenzitive)) {
						b = false;
					} else if(Strings.Compare(s, "1", Case.Insenzitive)) {
						b = true;
					}
				}
				// Integral types and decimal map nonzero to true. double, float and unsigned types
				// are not listed and keep defaultValue.
				if(o is int || o is long || o is short || o is byte || o is decimal) {
					b = Convert.ToDecimal(o) != 0;
				}
			}
			return b;
		}
		/// <summary>
		/// Pokud je null ci DBNull, tak vrati null, jinak nacte true/false
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static bool? ToBoolNullable(object o) {
			if(o == null) return null;
			if(o == System.DBNull.Value) return null;
			// Unrecognised values give false here, not null, because ToBool supplies its false
			// default.
			return ToBool(o);
		}
		/// <summary>
		/// Prevede int na bool (pokud je nulova, je false, jinak true)
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public static bool ToBool(int i) {
			if(i == 0) return false;
			return true;
		}
		#endregion
		#region ToInt
		/// <summary>
		/// Nacte z object int, defaultni hodnota je 0
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static int ToInt(this object o) {
			return ToInt(o, 0);
		}
		/// <summary>
		/// Nacte z object int
		/// </summary>
		/// <param name="o"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		[HasTest("TestToInt")]
		public static int ToInt(this object o, int defaultValue) {
			if(o == null) return defaultValue;
			if(o is DBNull) return defaultValue;
			int i = defaultValue;
			// Convert.ToInt32 reads strings with the current culture in integer style, so "2.5"
			// fails, while a double 2.5 is rounded to the nearest even integer, 2. Overflow and
			// format errors both yield defaultValue.
			try { if(o!=null) i = Convert.ToInt32(o); }
			catch {}
			return i;
		}
		/// <summary>
		/// Prevede bool na int (0=false, 1=true)
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public static int ToInt(bool b) {
			if(!b) return 0;
			return 1;
		}
		/// <summary>
		/// Pokud je null ci DBNull, tak vrati null, jinak nacte int. 
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		[HasTest("TestToIntNullable")]
		public static int? ToIntNullable(object o) {
			if(o == null) return null;
			if(o == System.DBNull.Value) return null;
			int? i = null;
			// A failed conversion gives null instead of throwing.
			try { i = Convert.ToInt32(o); }
			catch {}
			return i;
		}

		/// <summary>
		/// Zjisti jestli je mozne prevest do do int
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		[HasTest("TestIsInt")]
		public static bool IsInt(object o) {
			if(o == null) return false;
			bool ok = false;
			try { 
				// The result is discarded; only whether Convert.ToInt32 throws matters. A bool or
				// a double passes, an empty string or DBNull does not.
				Convert.ToInt32(o);
				ok = true;
			}
			catch {}
			return ok;
		}

		private static Regex reNonDigit = new Regex(@"\D+", RegexOptions.Compiled);
		private static Regex reWhiteSpaces = new Regex(@"\s", RegexOptions.Compiled);
		/// <summary>
		/// hod and min may both be empty, so a lone ':' matches as zero.
		/// </summary>
		private static Regex reDoba = new Regex(@"^\s*(?<minus>-?)\s*(?<hod>\d*):(?<min>\d{0,2})\s*$", RegexOptions.Compiled);
		/// <summary>
		/// Same pattern as reDoba; CzCasToTime uses it for h:mm.
		/// </summary>
		private static Regex reCasMin = new Regex(@"^\s*(?<minus>-?)\s*(?<hod>\d*):(?<min>\d{0,2})\s*$", RegexOptions.Compiled);
		/// <summary>
		/// Seconds may carry a fraction after '.' or ','.
		/// </summary>
		private static Regex reCasSec = new Regex(@"^\s*(?<minus>-?)\s*(?<hod>\d*):(?<min>\d{0,2}):(?<sec>\d{0,2}[\.,]*\d*)\s*$", RegexOptions.Compiled);
				
		/// <summary>
		/// Z daneho stringu se odfiltruji vlastni cisla a vrati se int
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		[HasTest("TestForceToInt")]
		public static int ForceToInt(string s) {
			if(s == null) return 0;
			// Every non-digit is dropped, including a minus sign or decimal point: "-12" gives 12
			// and "1.5" gives 15. Text with no digits, or too many for an int, gives 0.
			s = reNonDigit.Replace(s, "");
			return Conv.ToInt(s);
		}
		
		/// <summary>
		/// Veskere znaky, ktere nejsou cislici, jsou odstraneny
		/// Pokud je vstup null, je vraceny null
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		[HasTest("TestForceToIntS")]
		public static string ForceToIntS(string s) {
			if(s == null) return null;
			s = reNonDigit.Replace(s, "");
			return s;
		}

		/// <summary>
		/// Nacte long, defaultni hodnota je 0L
		/// </summary>
		/// <returns></returns>
		public static long ToLong(this object o) {
			return ToLong(o, 0L);
		}
		/// <summary>
		/// Nacte z object long
		/// </summary>
		/// <param name="o"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static long ToLong(this object o, long defaultValue) {
			if(o == null) return defaultValue;
			if(o is System.DBNull) return defaultValue;
			long l = defaultValue;
			try { if(o!=null) l = Convert.ToInt64(o); }
			catch {}
			return l;
		}
		/// <summary>
		/// Pokud je null ci DBNull, tak vrati null, jinak nacte long. 
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static long? ToLongNullable(object o) {
			if(o == null) return null;
			if(o == System.DBNull.Value) return null;
			// A non-null value that cannot be converted gives 0 here, whereas ToIntNullable gives
			// null.
			return ToLong(o, 0L);
		}
		#endregion
		#region ToDec
		/// <summary>
		/// Nacte z object decimal, defaultni hodnota je 0.0
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		[HasTest("T1")]
		public static decimal ToDec(this object o) {
			return ToDec(o, 0.0M);
		}
		/// <summary>
		/// Nacte z object decimal
		/// </summary>
		/// <param name="o"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		[HasTest("T2")]
		public static decimal ToDec(this object o, decimal defaultValue) {
			bool ok = false;
			return ToDec(o, defaultValue, ref ok);
		}

		private static decimal ToDec(object o, decimal defaultValue, ref bool ok) {
			if(o == null) return defaultValue;
			if(o is DBNull) return defaultValue;
			// ok is reset only past the null and DBNull checks. Callers pass it in as false, so
			// IsDec reports false for both.
			ok = false;
			decimal d = defaultValue;
			if(o != null) {
				// Three attempts in order: current culture, then '.' as decimal separator, then
				// ','. The helper does nothing once ok is set, so the first format that succeeds
				// decides the value and later ones never reread the input.
				d = ToDec(o, null, ref d, ref ok);
				NumberFormatInfo provider = new NumberFormatInfo();
				provider.NumberDecimalSeparator = ".";
				d = ToDec(o, provider, ref d, ref ok);
				provider.NumberDecimalSeparator = ",";
				d = ToDec(o, provider, ref d, ref ok);
			}
			return d;
		}
		private static decimal ToDec(object o, IFormatProvider f, ref decimal d, ref bool ok) {
			if(!ok) {
				try { 
					// A null provider means the current culture. Any exception leaves d and ok
					// unchanged.
					d = Convert.ToDecimal(o, f);
					ok = true;
				}
				catch {}
			}
			return d;
		}
		/// <summary>
		/// Pokud je null ci DBNull, tak vrati null, jinak nacte decimal. 
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static decimal? ToDecNullable(object o) {
			if(o == null) return null;
			if(o == System.DBNull.Value) return null;
			// o is typed object here, so this binds to the culture-trying object overload, not the
			// whitespace-stripping string one.
			return Conv.ToDec(o, 0.0M);
		}
		/// <summary>
		/// Nacte z object decimal, defaultni hodnota je ToDec(0.0)
		/// </summary>
		/// <param name="d"></param>
		/// <returns></returns>
		public static decimal ToDec(string d) {
			return Conv.ToDec(d, 0.0M);
		}
		/// <summary>
		/// Nacte z object decimal
		/// </summary>
		/// <param name="d"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static decimal ToDec(string d, decimal defaultValue) {
			// d is typed string, so this binds to ToDecNullable(string), which strips whitespace
			// and reads ',' as '.'.
			decimal? dec = ToDecNullable(d);
			if(!dec.HasValue) return defaultValue;
			return dec.Value;
		}
		/// <summary>
		/// Pokud je null, tak vrati null, jinak nacte decimal. 
		/// </summary>
		/// <param name="d"></param>
		/// <returns></returns>
		[HasTest("TToDecNullableString")]
		public static decimal? ToDecNullable(string d) {
			if(d == null) return null;
			// All whitespace is removed and every ',' becomes '.', with no group separator. " 1
			// 234,56 " reads as 1234.56, while "1,234.5" turns into "1.234.5", fails and gives
			// null. Empty text also gives null.
			string d2 = reWhiteSpaces.Replace(d, "");
			d2 = d2.Replace(",", ".");
			NumberFormatInfo provider = new NumberFormatInfo();
			provider.NumberGroupSeparator = "";
			provider.NumberDecimalSeparator = ".";
			decimal? dec = null;
			try { dec = decimal.Parse(d2, provider); }
			catch {}
			return dec;
		}
		/// <summary>
		/// Zjisti jestli je mozne prevest do decimal
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		[HasTest("T31")]
		public static bool IsDec(object o) {
			bool ok = false;
			decimal d = ToDec(o, decimal.Zero, ref ok);
			return ok;
		}
		#endregion
		#region ToString
		/// <summary>
		/// Nacte z object string, defaultni hodnota je ""
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static string ToString(object o) {
			return ToString(o, "");
		}

		/// <summary>
		/// Nacte z object string
		/// </summary>
		/// <param name="o"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static string ToString(object o, string defaultValue) {
			// null and DBNull give null whatever defaultValue is.
			if(o == null) return null;
			if(o is System.DBNull) return null;
			string str = defaultValue;
			// Only an actual string is returned. Other types, such as an int, give defaultValue
			// because the cast does not format values.
			try { str = (string)o; }
			catch { }
			return str;
		}
		/// <summary>
		/// Nacte z object string, defaultni hodnota je "", nikdy nevrati null
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static string ToStringN(this object o) {
			return ToStringN(o, "");
		}

		/// <summary>
		/// Nacte z object string, nikdy nevrati null
		/// </summary>
		/// <param name="o"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static string ToStringN(this object o, string defaultValue) {
			if(o == null) return defaultValue;
			if(o is System.DBNull) return defaultValue;
			string str = defaultValue;
			try { str = (string)o; }
			catch { }
			if(str == null) str = defaultValue;
			return str;
		}
		#endregion
		#region ToBool
		/// <summary>
		/// Vrati bool, defaultValue = false
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static bool ToBool(XmlElement xEl, string attributeName) {
			return ToBool(xEl, attributeName, false);
		}
		/// <summary>
		/// Vrati bool
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		[HasTest("TToBoolX")]
		public static bool ToBool(XmlElement xEl, string attributeName, bool defaultValue) {
			bool b = defaultValue;
			if(xEl.HasAttribute(attributeName)) {
				string value = xEl.Attributes[attributeName].Value;
				// Matches are exact and case-sensitive, so "True" or " 1" leaves defaultValue.
				if(value == "1" || value == "true") {
					b = true;
				}
				if(value == "0" || value == "false") {
					b = false;
				}
			}
			return b;
		}
		/// <summary>
		/// Vrati bool? (bez default value)
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		[HasTest("TToBoolNullableX")]
		public static bool? ToBoolNullable(XmlElement xEl, string attributeName) {
			bool? b = null;
			if(xEl.HasAttribute(attributeName)) {
				string value = xEl.Attributes[attributeName].Value;
				// An attribute with any other text gives null, the same as a missing one.
				if(value == "1" || value == "true") {
					b = true;
				}
				if(value == "0" || value == "false") {
					b = false;
				}
			}
			return b;
		}
		#endregion
		#region ToInt

		/// <summary>
		/// Vrati int, defaultValue = 0
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static int ToInt(XmlElement xEl, string attributeName) {
			return ToInt(xEl, attributeName, 0);
		}
		/// <summary>
		/// Vrati int
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		[HasTest("TToIntX")]
		public static int ToInt(XmlElement xEl, string attributeName, int defaultValue) {
			int i = defaultValue;
			if(xEl.HasAttribute(attributeName)) {
				// The text goes through ToInt(object, int), so whitespace around the digits is
				// accepted and bad text falls back to defaultValue.
				i = ToInt(xEl.Attributes[attributeName].Value, defaultValue);
			}
			return i;
		}

		/// <summary>
		/// Vrati int? (bez default value)
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static int? ToIntNullable(XmlElement xEl, string attributeName) {
			int? i = null;
			if(xEl.HasAttribute(attributeName)) {
				// An attribute that is present but unparseable gives 0; only a missing attribute
				// gives null.
				i = ToInt(xEl.Attributes[attributeName].Value, 0);
			}
			return i;
		}

		#endregion
		#region ToLong
		/// <summary>
		/// Vrati long, defaultValue = 0
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static long ToLong(XmlElement xEl, string attributeName) {
			return ToLong(xEl, attributeName, 0L);
		}
		/// <summary>
		/// Vrati long
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		[HasTest("TToLongX")]
		public static long ToLong(XmlElement xEl, string attributeName, long defaultValue) {
			long l = defaultValue;
			if(xEl.HasAttribute(attributeName)) {
				l = ToLong(xEl.Attributes[attributeName].Value, defaultValue);
			}
			return l;
		}

		/// <summary>
		/// Vrati long? (bez default value)
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static long? ToLongNullable(XmlElement xEl, string attributeName) {
			long? l = null;
			if(xEl.HasAttribute(attributeName)) {
				// An attribute that is present but unparseable gives 0; only a missing attribute
				// gives null.
				l = ToLong(xEl.Attributes[attributeName].Value, 0L);
			}
			return l;
		}

		#endregion
		#region ToDec
		/// <summary>
		/// Vrati decimal, defaultValue = 0.0
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static decimal ToDec(XmlElement xEl, string attributeName) {
			return ToDec(xEl, attributeName, 0.0M);
		}
		/// <summary>
		/// Vrati decimal
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		[HasTest("TToDecX")]
		public static decimal ToDec(XmlElement xEl, string attributeName, decimal defaultValue) {
			decimal d = defaultValue;
			if(xEl.HasAttribute(attributeName)) {
				// The string overload is chosen, so both ',' and '.' are read as the decimal
				// point.
				d = ToDec(xEl.Attributes[attributeName].Value, defaultValue);
			}
			return d;
		}

		/// <summary>
		/// Vrati decimal? (bez default value)
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static decimal? ToDecNullable(XmlElement xEl, string attributeName) {
			decimal? d = null;
			if(xEl.HasAttribute(attributeName)) {
				// An attribute that is present but unparseable gives 0; only a missing attribute
				// gives null.
				d = ToDec(xEl.Attributes[attributeName].Value, 0.0M);
			}
			return d;
		}
		#endregion
		#region ToString
		/// <summary>
		/// Vrati string, defaultValue = null
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static string ToString(XmlElement xEl, string attributeName) {
			return ToString(xEl, attributeName, null);
		}
		/// <summary>
		/// Vrati string, muze vratit null
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		[HasTest("TToStringX")]
		public static string ToString(XmlElement xEl, string attributeName, string defaultValue) {
			string s = defaultValue;
			if(xEl.HasAttribute(attributeName)) {
				s = xEl.Attributes[attributeName].Value;
			}
			return s;
		}

		/// <summary>
		/// Vrati string, defaultValue = "", nikdy nevrati null
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static string ToStringN(XmlElement xEl, string attributeName) {
			return ToStringN(xEl, attributeName, "");
		}

		/// <summary>
		/// Vrati string, nikdy nevrati null
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		[HasTest("TToStringNX")]
		public static string ToStringN(XmlElement xEl, string attributeName, string defaultValue) {
			string s = defaultValue;
			if(xEl.HasAttribute(attributeName)) {
				s = xEl.Attributes[attributeName].Value;
			}
			// A null defaultValue becomes "" here.
			if(s == null) s = "";
			return s;
		}

		#endregion

        #region DataRow
        /// <summary>
        /// dr[columnName] throws ArgumentException for an unknown column. DBNull cells are handled
        /// by the object overloads.
        /// </summary>
        public static bool ToBool(DataRow dr, string columnName) { return ToBool(dr[columnName], false); }
        public static bool ToBool(DataRow dr, string columnName, bool defaultValue) { return ToBool(dr[columnName], defaultValue); }

        public static int ToInt(DataRow dr, string columnName) { return ToInt(dr[columnName], 0); }
        public static int ToInt(DataRow dr, string columnName, int defaultValue) { return ToInt(dr[columnName], defaultValue); }

        public static long ToLong(DataRow dr, string columnName) { return ToLong(dr[columnName], 0L); }
        public static long ToLong(DataRow dr, string columnName, long defaultValue) { return ToLong(dr[columnName], defaultValue); }

        public static decimal ToDec(DataRow dr, string columnName) { return ToDec(dr[columnName], 0.0M); }
        public static decimal ToDec(DataRow dr, string columnName, decimal defaultValue) { return ToDec(dr[columnName], defaultValue); }

        public static string ToString(DataRow dr, string columnName) { return ToString(dr[columnName], null); }
        public static string ToString(DataRow dr, string columnName, string defaultValue) { return ToString(dr[columnName], defaultValue); }

        public static string ToStringN(DataRow dr, string columnName) { return ToStringN(dr[columnName], ""); }
        public static string ToStringN(DataRow dr, string columnName, string defaultValue) { return ToStringN(dr[columnName], defaultValue); }
        #endregion

        #region Xml
		/// <summary>
		/// Nacita z qdatasource xml
		/// Obsolete, pouzijte #XmlRowsToXmlDataElement
		/// </summary>
		[Obsolete("Pouzij metodu XmlRowsToXmlDataElement")]
		public static XmlDataElement ToXmlDataElement(object o) {
			return XmlDataElement.FromXmlDbDataRows(o);
		}

        /// <summary>
        /// Nacita z qdatasource xml
        /// Obsolete, pouzijte #XmlRowsToXmlDataElement
        /// </summary>
		[Obsolete("Pouzij metodu XmlRowsToXmlDataElement")]
        public static XmlDataElement ToXmlDataElement(DataRow dr, string columnName) {
			return XmlDataElement.FromXmlDbDataRows(dr[columnName]);
        }

		/// <summary>
		/// Nacita z qdatasource xml
		/// </summary>
		public static XmlDataElement XmlRowsToXmlDataElement(object o) {
			return XmlDataElement.FromDbXmlRows(o);
		}
		
		/// <summary>
		/// Nacita z qdatasource xml
		/// </summary>
		public static XmlDataElement XmlRowsToXmlDataElement(DataRow dr, string columnName) {
			return XmlDataElement.FromDbXmlRows(dr[columnName]);
		}

		/// <summary>
		/// Nacita z qdatasource xml
		/// </summary>
		public static XmlDataElement XmlElementToXmlDataElement(object o) {
			return XmlDataElement.FromDbXmlElement(o);
		}
		
		/// <summary>
		/// Nacita z qdatasource xml
		/// </summary>
		public static XmlDataElement XmlElementToXmlDataElement(DataRow dr, string columnName) {
			return XmlDataElement.FromDbXmlElement(dr[columnName]);
		}

		#endregion

		#region Enum

		#region ToEnum object
		/// <summary>
		/// Prevede int na enum, defaultni hodnota je null
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static object ToEnum(Type enumType, int value) {
			return ToEnum(enumType, value, null);
		}

		/// <summary>
		/// Prevede object na enum, defaultni hodnota je null.
		/// Pokud je value string => prevede se na ENUM pomoci #ToEnum string, jinak na int=>ENUM.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static object ToEnum(Type enumType, object value) {
			return ToEnum(enumType, value, null);
		}

		/// <summary>
		/// Prevede string na enum, defaultni hodnota je null (pokud je mozne prevest hodnotu na int, pouzije se ToEnum(int) )
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static object ToEnum(Type enumType, XmlElement xEl, string attributeName) {
			return ToEnum(enumType, xEl, attributeName, null);
		}

		/// <summary>
		/// Prevede object na enum.
		/// Pokud je value string => prevede se na ENUM pomoci #ToEnum string, jinak na int=>ENUM.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static object ToEnum(Type enumType, object value, object defaultValue) {
			// Anything Convert.ToInt32 accepts takes the numeric path, including numeric strings,
			// bools and doubles, which are rounded. null fails IsInt and reaches the string
			// overload as null.
			if(IsInt(value)) {
				return ToEnum(enumType, ToInt(value), defaultValue);
			} else {
				return ToEnum(enumType, ToString(value), defaultValue);
			}
		}

		/// <summary>
		/// Prevede string na enum (pokud je mozne prevest hodnotu na int, pouzije se ToEnum(int) )
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static object ToEnum(Type enumType, XmlElement xEl, string attributeName, object defaultValue) {
			// A missing attribute gives null, which fails IsInt and ends in the string overload.
			string value = ToString(xEl, attributeName);
			if(IsInt(value)) {
				return ToEnum(enumType, ToInt(value), defaultValue);
			} else {
				return ToEnum(enumType, value, defaultValue);
			}
		}

		/// <summary>
		/// Prevede int na enum
		/// </summary>
		/// <param name="value"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		[HasTest("TToEnumA")]
		public static object ToEnum(Type enumType, int value, object defaultValue) {
			// otestuj parametry
			if(defaultValue != null && defaultValue.GetType() != enumType) {
				// defaultValue must be boxed as exactly enumType; a boxed underlying int is
				// rejected.
				throw new InvalidCastException(string.Format("Parametr defaultValue = {0} musi byt shodneho typu, jako predane enumType ({1}).", defaultValue, enumType.ToString()));
			}
			// test
			object e = defaultValue;
			object valueE = Enum.ToObject(enumType, value);
			// Enum.ToObject accepts any number, so IsDefined filters it. For a flags enum, a
			// combination such as 3 that is not itself declared falls back to defaultValue.
			if(Enum.IsDefined(enumType, valueE)) {
				e = valueE;
			}
			if(e == null) {
				// With no defaultValue, an undefined number throws instead of returning null. The
				// generic overloads pass null and so throw too.
				throw new InvalidCastException(string.Format("Nelze přetypovat hodnotu {0} na Enum {1}.", value, enumType.ToString()));
			}
			return e;
		}

		/// <summary>
		/// Prevede string(ENUM) na ENUM
		/// </summary>
		/// <param name="value"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		[HasTest("TToEnumB")]
		public static object ToEnum(Type enumType, string value, object defaultValue) {
			// otestuj parametry
			if(defaultValue != null && defaultValue.GetType() != enumType) {
				throw new InvalidCastException(string.Format("Parametr defaultValue = {0} musi byt shodneho typu, jako predane enumType ({1}).", defaultValue, enumType.ToString()));
			}
			// test
			object e = defaultValue;
			try { 
				// Enum.Parse here is case-sensitive. It also accepts numeric text and
				// comma-separated names, which are not checked with IsDefined. A null value throws
				// inside and falls back to defaultValue.
				e = Enum.Parse(enumType, value);
			} catch {
			}
			if(e == null) {
				throw new InvalidCastException(string.Format("Nelze přetypovat hodnotu {0} na Enum {1}.", value, enumType.ToString()));
			}
			return e;
		}
	
		#endregion

		#region ToEnum generic

		/// <summary>
		/// Prevede int na enum, defaultni hodnota je null
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static T ToEnum<T>(int value) {
			return (T)ToEnum(typeof(T), value, null);
		}
		/// <summary>
		/// Prevede object na enum, defaultni hodnota je null.
		/// Pokud je value string => prevede se na ENUM pomoci #ToEnum string, jinak na int=>ENUM.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static T ToEnum<T>(object value) {
			return (T)ToEnum(typeof(T), value, null);
		}
		/// <summary>
		/// Prevede string na enum, defaultni hodnota je null (pokud je mozne prevest hodnotu na int, pouzije se ToEnum(int) )
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static T ToEnum<T>(XmlElement xEl, string attributeName) {
			return (T)ToEnum(typeof(T), xEl, attributeName, null);
		}
		/// <summary>
		/// Prevede object na enum.
		/// Pokud je value string => prevede se na ENUM pomoci #ToEnum string, jinak na int=>ENUM.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static T ToEnum<T>(this object value, T defaultValue) {
			return (T)ToEnum(typeof(T), value, (object)defaultValue);
		}
		/// <summary>
		/// Prevede string na enum (pokud je mozne prevest hodnotu na int, pouzije se ToEnum(int) )
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static T ToEnum<T>(XmlElement xEl, string attributeName, T defaultValue) {
			return (T)ToEnum(typeof(T), xEl, attributeName, (object)defaultValue);
		}
		/// <summary>
		/// Prevede int na enum
		/// </summary>
		/// <param name="value"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static T ToEnum<T>(int value, T defaultValue) {
			return (T)ToEnum(typeof(T), value, (object)defaultValue);
		}
		/// <summary>
		/// Prevede string(ENUM) na ENUM
		/// </summary>
		/// <param name="value"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static T ToEnum<T>(string value, T defaultValue) {
			return (T)ToEnum(typeof(T), value, (object)defaultValue);
		}
		#endregion
	
		#region ToEnum DataRow
		/// <summary>
		/// Prevede klic datova radka na enum, defaultni hodnota je null.
		/// Pokud je value string => prevede se na ENUM pomoci #ToEnum string, jinak na int=>ENUM.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static object ToEnum(Type enumType, DataRow dr, string columnName) {
			return ToEnum(enumType, dr, columnName, null);
		}

		/// <summary>
		/// Prevede klic datova radka na enum.
		/// Pokud je value string => prevede se na ENUM pomoci #ToEnum string, jinak na int=>ENUM.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static object ToEnum(Type enumType, DataRow dr, string columnName, object defaultValue) {
			// A DBNull cell fails IsInt and reaches the string overload as null through ToString.
			if(IsInt(dr[columnName])) {
				return ToEnum(enumType, ToInt(dr[columnName]), defaultValue);
			} else {
				return ToEnum(enumType, ToString(dr[columnName]), defaultValue);
			}
		}

		/// <summary>
		/// Prevede klic datove radky na enum, defaultni hodnota je null.
		/// Pokud je value string => prevede se na ENUM pomoci #ToEnum string, jinak na int=>ENUM.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static T ToEnum<T>(DataRow dr, string columnName) {
			return (T)ToEnum(typeof(T), dr, columnName, null);
		}

		/// <summary>
		/// Prevede klic datova radka na enum.
		/// Pokud je value string => prevede se na ENUM pomoci #ToEnum string, jinak na int=>ENUM.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static T ToEnum<T>(DataRow dr, string columnName, T defaultValue) {
			return (T)ToEnum(typeof(T), dr, columnName, (object)defaultValue);
		}
		#endregion

		#endregion

		#region ToDate
		/// <summary>
		/// Prevede object na datum, defaultni hodnotou je DateTime.MinValue
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static DateTime ToDate(object o) {
			return ToDate(o, DateTime.MinValue);
		}
		/// <summary>
		/// Prevede object na datum
		/// </summary>
		/// <param name="o"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		[HasTest("T8")]
		public static DateTime ToDate(object o, DateTime defaultValue) {
			if(o == null || o == DBNull.Value) return defaultValue;
			DateTime st = defaultValue;
			bool ok = false;
			try {
				// Only a boxed DateTime unboxes. Strings go to QdateToDate, and all other types
				// give defaultValue.
				st = (DateTime)o;
				ok = true;
			} catch { }
			if(!ok && o is string) { st = QdateToDate((string)o, defaultValue); }
			return st;
		}

		/// <summary>
		/// Prevede object na datum, neni-li to mozne, vrati null
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static DateTime? ToDateNullable(object o) {
			if(o == null) return null;
			if(o == System.DBNull.Value) return null;
			DateTime? s = null;
			try {
				// Strings are not parsed here; anything but a boxed DateTime gives null.
				s = (DateTime)o;
			} catch { }
			return s;
		}

		/// <summary>
		/// Prevede zakodovane datum QDate do DateTime: DateTime.MinValue  je-li to mozne
		/// 
		/// QDate je format: yyyyMMdd      HH:mm:ss  ( 20040728       12:30:10 ) 
		/// QDate muze obsahovat i milisekundy: yyyyMMdd      HH:mm:ss.fff  
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static DateTime QdateToDate(string s) {
			return QdateToDate(s, DateTime.MinValue);
		}
		/// <summary>
		/// Prevede zakodovane datum QDate do DateTime: yyyyMMdd      HH:mm:ss
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		[HasTest("T6")]
		public static DateTime QdateToDate(string s, DateTime defaultValue) {
			DateTime returnValue = defaultValue;
			try {
				// Only these six layouts are accepted, read with the invariant culture and one
				// space between date and time. "20040728 12:30:10" parses, while "28.07.2004" and
				// null give defaultValue. The result has Kind Unspecified.
				returnValue = DateTime.ParseExact(s, new String[] { "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyyMMdd HH:mm:ss.fff", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
			} catch { }
			return returnValue;
		}
		/// <summary>
		/// Prevede datum (bez casu) do zakodovaneho QDate
		/// 
		/// QDate je format: yyyyMMdd
		/// </summary>
		/// <param name="d"></param>
		/// <returns></returns>
		public static string DateToQDate(DateTime d) {
			// d.Date has zero time, so this always gives the eight-digit yyyyMMdd form.
			return DateToQDateTime(d.Date);
		}
		/// <summary>
		/// Prevede datum do zakodovaneho QDateTime
		/// 
		/// QDateTime je format: yyyyMMdd HH:mm:ss   ( 20040728 12:30:10 ) 
		/// QDateTime muze obsahovat i milisekundy: yyyyMMdd HH:mm:ss.fff  
		/// Je-li cas nulovy, je format yyyyMMdd
		/// </summary>
		/// <param name="d"></param>
		/// <returns></returns>
		public static string DateToQDateTime(DateTime d) {
			// Any nonzero time, even a single tick, leaves the date-only form.
			if(d.TimeOfDay == TimeSpan.Zero) {
				return string.Format("{0:yyyyMMdd}", d);
			} else {
				// Precision below a millisecond is dropped: 12:30:10.0004 is written as 12:30:10.
				if(d.Millisecond == 0) {
					// Formatted with the current culture, whose time separator is written in place
					// of ':'.
					return string.Format("{0:yyyyMMdd HH:mm:ss}", d);
				} else {
					return string.Format("{0:yyyyMMdd HH:mm:ss.fff}", d);
				}
			}
		}


		/// <summary>
		/// Prevede zadane czech datum nebo delta datum do date: DateTime.MinValue  je-li to mozne
		/// Format:
		///		d/M - napr:	31/.10.
		///		d/M/yyyy - napr:	31/.10./2005
		///		+3
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		[HasTest("T4")]
		public static DateTime CzDateToDate(string s) {
			return CzDateToDate(s, DateTime.MinValue);
		}

		/// <summary>
		/// Prevede zadane czech datum nebo delta datum do date
		/// Format:
		///		d/M - napr:	31/.10.
		///		d/M/yyyy - napr:	31/.10./2005
		///		+3
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static DateTime CzDateToDate(string s, DateTime defaValue) {
			DateTime returnValue = defaValue;
			if(s == null) return returnValue;

			try {
				// The input is trimmed and read with the invariant culture. Forms without a year
				// take the current year, so "31.10" is 31 October of this year.
				returnValue = DateTime.ParseExact(s.Trim(), new String[] { "d/M", "d.M", "d/M/yyyy", "d.M.yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
			} catch { 
				// +3
				// -2
				// 0
				int? i2 = ToIntNullable(s);
				// A number that is not a date is a day offset from today's midnight: "+3" is three
				// days ahead and "0" is today. "31" also counts as 31 days ahead, because "d/M"
				// needs a month. AddDays overflow is caught and leaves the default.
				if(i2.HasValue) {
					try {
						DateTime t = DateTime.Now;
						t = t.Date; // zacinam od pulnoci
						returnValue = t.AddDays(i2.Value);
					} catch {}
				}
			}
			return returnValue;
		}
		/// <summary>
		/// Prevede zadane czech datum nebo delta datum do nullable date
		/// Format:
		///		d/M - napr:	31/.10.
		///		d/M/yyyy - napr:	31/.10./2005
		///		+3
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		[HasTest("T41")]
		public static DateTime? CzDateToNullableDate(string s) {
			DateTime? returnValue = null;
			if(s == null) return returnValue;

			try {
				// Same rules as CzDateToDate, but every failure gives null.
				returnValue = DateTime.ParseExact(s.Trim(), new String[] { "d/M", "d.M", "d/M/yyyy", "d.M.yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
			} catch { 
				// +3
				// -2
				// 0
				int? i2 = ToIntNullable(s);
				if(i2 != null) {
					try {
						DateTime t = DateTime.Now;
						t = t.Date; // zacinam od pulnoci
						returnValue = t.AddDays((double)i2);
					} catch {}
				}
			}
			return returnValue;
		}
		#endregion

		#region Doba
		/// <summary>
		/// Prevede zadany text doby na pocet minut
		/// 
		/// 2		= 2 hodiny
		/// 2.5		= 2 hod a 30 min
		/// 0.5		= pol hodiny
		/// -90		= -1:30
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static int CzDobaToInt(string s) {
			return CzDobaToInt(s, 0);
		}
		
		/// <summary>
		/// Prevede zadany text doby na pocet minut
		/// 
		/// 2		= 2 hodiny
		/// 2.5		= 2 hod a 30 min
		/// 0.5		= pol hodiny
		/// -90		= -1:30
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		[HasTest("T3")]
		public static int CzDobaToInt(string s, int defaultValue) {
			bool ok = false;
			int doba = defaultValue;
			if(s == null) return doba;
			
			// -2
			if(!ok) {
				// int.MinValue marks failure. Whole-number text is tried before decimals and h:mm.
				int? dInt = (int?)ToInt(s, int.MinValue);
				if(dInt!=int.MinValue) {
					doba = (int)dInt;
					// Whole numbers strictly between -9 and 9 are hours and all others are
					// minutes: "2" is 120, "8" is 480, "9" is 9 and "-90" is -90.
					if(dInt<9 && dInt>-9) {
						doba *= 60;
					}
					ok = true;
				}
			}
			// -2,2
			if(!ok) {
				// Decimal text is always hours and goes through the string overload, so ',' works
				// too. value*100 is truncated: "2.5" gives 250 and 150 minutes, "0,5" gives 30,
				// and "0.333" gives 33 and 19 minutes. -100 is the failure marker from ToDec(s,
				// -1.0M).
				int dDec = (int)(ToDec(s, -1.0M)*100M);
				if(dDec!=-100) {
					doba = dDec*60/100;
					ok = true;
				}
			}
			// -2:30
			if(!ok) {
				// Reached only when neither numeric form parses. Both parts may be empty, so ":"
				// gives 0. Minutes are not range-checked here: "1:75" gives 135 and "-2:30" gives
				// -150.
				Match m = reDoba.Match(s);
				if(m.Success) {
					ok = true;
					int plus = 1;
					if(m.Groups["minus"].Length>0)
						plus = -1;
					doba = plus*(ToInt(m.Groups["hod"].Value)*60 + ToInt(m.Groups["min"].Value));
				}
			}
			return doba;
		}

		/// <summary>
		/// Prevede cas v cestine na Cas(TimeSpan)
		/// 
		/// Formaty:
		///		1:35
		///		1.57
		///		-2
		///		-1.3
		/// </summary>
		[HasTest("T5")]
		public static TimeSpan CzCasToTime(string s) {
			return CzCasToTime(s, new TimeSpan(0, 0, 0));
		}
		/// <summary>
		/// Prevede cas v cestine na Cas(TimeSpan)
		/// 
		/// Formaty:
		///		1:35
		///		1.57
		///		-2
		///		-1.3
		/// </summary>
		public static TimeSpan CzCasToTime(string s, TimeSpan defaultValue) {
			bool ok = false;
			TimeSpan doba = defaultValue;
			if(s == null) return doba;
			
			// -2  
			if(!ok) {
				int? dInt = (int?)ToInt(s, int.MinValue);
				if(dInt!=int.MinValue) {
					// Whole numbers are hours of any size here; the minute rule of CzDobaToInt
					// does not apply.
					doba = new TimeSpan((int)dInt, 0, 0);
					ok = true;
				}
			}
			// -1,3
			if(!ok) {
				decimal dDec = ToDec(s, decimal.MinValue);
				if(dDec != decimal.MinValue) {
					// 36,000,000,000 ticks make one hour, so the decimal is fractional hours:
					// "1.5" is 1:30:00 and "1.57" is 1:34:12, not 1:57.
					doba = new TimeSpan((long)(dDec*36000000000));
					ok = true;
				}
			}
			// -2:30
			if(!ok) {
				// Minutes of 60 or more reject this form. Input that also has seconds fails the $
				// anchor and goes on to reCasSec.
				Match m = reCasMin.Match(s);
				if(m.Success) {
					bool okLocal = true;
					// The sign applies to hours and minutes alike, so "-2:30" is minus two and a
					// half hours.
					int znamenko = (m.Groups["minus"].Value=="-")?-1:1;
					int hod = ToInt(m.Groups["hod"].Value);
					int min = ToInt(m.Groups["min"].Value);
					if(min>=60)
						okLocal = false;
					if(okLocal) {
						doba = new TimeSpan(znamenko*hod, znamenko*min, 0);
						ok = true;
					}
				}
			}

			// -2:30:59,345
			if(!ok) {
				Match m = reCasSec.Match(s);
				if(m.Success) {
					bool okLocal = true;
					int znamenko = (m.Groups["minus"].Value=="-")?-1:1;
					int hod = ToInt(m.Groups["hod"].Value);
					int min = ToInt(m.Groups["min"].Value);
					// Seconds use the string ToDec, so "3,555" and "3.555" both work. Milliseconds
					// are truncated: 3.5559 gives 3 s 555 ms.
					decimal sec = ToDec(m.Groups["sec"].Value);
					int isec = (int)sec;
					int ims = (int)(1000 * (sec - isec));
					if(min>=60)
						okLocal = false;
					if(sec>=60)
						okLocal = false;
					if(okLocal) {
						doba = new TimeSpan(0, znamenko*hod, znamenko*min, znamenko*isec, znamenko*ims);
						ok = true;
					}
				}
			}

			return doba;
		}
		/// <summary>
		/// Prevede cas v cestine na Cas(TimeSpan) v rozmezi 0-24
		/// 
		/// Formaty:
		///		1:35
		///		1.57
		///		-2
		///		-1.3
		/// </summary>
		[HasTest("T5")]
		public static TimeSpan CzCasToTime24(string s) {
			return CzCasToTime24(s, new TimeSpan(0,0,0));
		}

		/// <summary>
		/// Prevede cas v cestine na Cas(TimeSpan) v rozmezi 0-24
		/// 
		/// Formaty:
		///		1:35
		///		1.57
		///		-2
		///		-1.3
		/// </summary>
		public static TimeSpan CzCasToTime24(string s, TimeSpan defaultValue) {
			TimeSpan doba = CzCasToTime(s, defaultValue);
			// Results below zero or at 24:00 and beyond are replaced by defaultValue, so "24:00"
			// and "-1" both give the default.
			if(doba < new TimeSpan(0,0,0)) 
				doba = defaultValue;
			else if(doba >= new TimeSpan(24,0,0))
				doba = defaultValue;
			return doba;
		}

		/// <summary>
		/// Prevede czech datum s casem na DateTime
		/// 
		/// Formaty:
		///		2.2.2005	-> vrati 2.2.2005. 0:0:0
		///		2.2.2005 1:2:3		-> 2.2.2005. 1:2:3
		///		2.2.2005 0:30		-> 2.2.2005. 0:30:0
		///		2.2.2005 0:0:3.555	-> 2.2.2005. 0:0:3.555
		/// </summary>
		/// <param name="s"></param>
		[HasTest("TCzDateTimeToDateTime")]
		public static DateTime CzDateTimeToDateTime(string s) {
			if(s == null) return DateTime.MinValue;
			// Tokens after the second are ignored. The time is added only when the date parsed,
			// and a time that fails to parse adds zero: "2.2.2005 0:30" gives 0:30 on that day.
			string[] items = Strings.SplitAndTrim(s, " ");
			DateTime date = Conv.CzDateToDate(items[0]);
			if(items.Length >= 2 && date != DateTime.MinValue) {
				date += Conv.CzCasToTime(items[1]);
			}
			return date;
		}
		#endregion

		#region ToRfc1123DateTimeWithTimeZoneA

		/// <summary>
		/// Prevede datum na format Rfc1123: Thu, 01 Apr 2004 12:15:20 +0200
		/// </summary>
		/// <param name="d"></param>
		[HasTest("TToRfc1123DateTimeWithTimeZoneA")]
		public static string ToRfc1123DateTimeWithTimeZone(DateTime d) {
			// A Utc DateTime converts with offset zero; Local and Unspecified take the local zone
			// offset.
			return ToRfc1123DateTimeWithTimeZone((DateTimeOffset)d);
		}

		/// <summary>
		/// Prevede datum na format Rfc1123: Thu, 01 Apr 2004 12:15:20 +0200
		/// 
		/// ddd, dd MMM yyyy HH:mm:ss +zzzz
		/// </summary>
		/// <param name="d"></param>
		[HasTest("TToRfc1123DateTimeWithTimeZoneB")]
		static string ToRfc1123DateTimeWithTimeZone(DateTimeOffset d) {
			TimeSpan zone = d.Offset;
			// The offset is printed as sign plus magnitude, so -05:30 becomes "-0530". The
			// invariant culture keeps day and month names in English.
			string sign = zone<TimeSpan.Zero?"-":"+";
			if(zone<TimeSpan.Zero) zone = zone.Negate();
			return string.Format(CultureInfo.InvariantCulture, "{0:ddd, dd MMM yyyy HH\\:mm\\:ss} {1}{2:00}{3:00}", d, sign, zone.Hours, zone.Minutes);
		}
		#endregion

		#region ToW3DateTime

		/// <summary>
		/// Prevede datum na formar W3 Date
		/// </summary>
		/// <param name="d"></param>
		[HasTest("TToW3Date")]
		public static string ToW3Date(DateTime d) {
			return string.Format("{0:yyyy-MM-dd}", d);
		}

		/// <summary>
		/// Prevede datum na formar W3 DateTime : 2004-08-20T10:13:05+02:00
		/// </summary>
		/// <param name="d"></param>
		[HasTest("TToW3DateTimeA")]
		public static string ToW3DateTime(DateTime d) {
			// A Utc DateTime converts with offset zero, giving "Z"; Local and Unspecified take the
			// local zone offset.
			return ToW3DateTime((DateTimeOffset)d);
		}

		/// <summary>
		/// Prevede datum na formar W3 DateTime : 2004-08-20T10:13:05+02:00
		/// </summary>
		/// <param name="d"></param>
		[HasTest("TToW3DateTimeB")]
		static string ToW3DateTime(DateTimeOffset d) {
			string timezone;
			if(d.Offset == TimeSpan.Zero) {
				timezone = "Z";
			} else {
				// The hh:mm TimeSpan format prints no sign, so negative offsets are negated and
				// the '-' is added here.
				if(d.Offset < TimeSpan.Zero)
					timezone = string.Format("-{0:hh\\:mm}", d.Offset.Negate());
				else
					timezone = string.Format("+{0:hh\\:mm}", d.Offset);
			}

			// The escaped '-', 'T' and ':' are literal, so culture separators are not substituted,
			// giving text like 2004-08-20T10:13:05+02:00.
			return string.Format("{0:yyyy\\-MM\\-dd\\THH\\:mm\\:ss}{1}", d, timezone);
		}
		#endregion

		#region ToDate

		/// <summary>
		/// Vraci date, defaultValue = DateTime.MinValue
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static DateTime ToDate(XmlElement xEl, string attributeName) {
			return ToDate(xEl, attributeName, DateTime.MinValue);
		}
		/// <summary>
		/// Vraci date
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static DateTime ToDate(XmlElement xEl, string attributeName, DateTime defaultValue) {
			DateTime d = defaultValue;
			if(xEl.HasAttribute(attributeName)) {
				d = XmlUtils.ParseDate(xEl.Attributes[attributeName].Value, defaultValue);
			}
			return d;
		}

		/// <summary>
		/// Vraci date (muze vratit null)
		/// </summary>
		/// <param name="xEl"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static DateTime? ToDateNullable(XmlElement xEl, string attributeName) {
			DateTime? d = null;
			if(xEl.HasAttribute(attributeName)) {
				string value = xEl.Attributes[attributeName].Value;
				// An empty attribute gives null without calling ParseDate.
				if(Strings.NotNullOrEmpty(value)) {
					d = XmlUtils.ParseDate(value);
				}
			}
			return d;
		}

		#endregion

		#region ToDate - DataRow

		public static DateTime ToDate(DataRow dr, string columnName) { return ToDate(dr[columnName], DateTime.MinValue); }
		public static DateTime ToDate(DataRow dr, string columnName, DateTime defaultValue) { return ToDate(dr[columnName], defaultValue); }

		/// <summary>
		/// A string in the cell gives null, not a parsed date.
		/// </summary>
		public static DateTime? ToDateNullable(DataRow dr, string columnName) { return ToDateNullable(dr[columnName]); }

		#endregion

		#region byte pole

		/// <summary>
		/// Convert si pod sebou hodnoty z 32bit signed do vlastniho byte pole (byte[4])
		/// </summary>
		/// <param name="c"></param>
		public static byte[] IntToByteArray(int c) {
			byte[] temp = new byte[4];
			// Least significant byte first: 0x01020304 becomes {0x04, 0x03, 0x02, 0x01}, and -1
			// becomes four 0xFF bytes.
			temp[0] = (byte)(c & 0xFF);
			temp[1] = (byte)((c >> 8) & 0xFF);
			temp[2] = (byte)((c >> 16) & 0xFF);
			temp[3] = (byte)((c >> 24) & 0xFF);
			return temp;
		}

		/// <summary>
		/// Convert si pod sebou hodnoty z 64bit signed do vlastniho byte pole (byte[8])
		/// </summary>
		/// <param name="c"></param>
		[HasTest("TestLongToByteArr")]
		public static byte[] LongToByteArray(long c) {
			byte[] temp = new byte[8];
			// Same little-endian layout as IntToByteArray, eight bytes long.
			temp[0] = (byte)(c & 0xFF);
			temp[1] = (byte)((c >> 8) & 0xFF);
			temp[2] = (byte)((c >> 16) & 0xFF);
			temp[3] = (byte)((c >> 24) & 0xFF);
			temp[4] = (byte)((c >> 32) & 0xFF);
			temp[5] = (byte)((c >> 40) & 0xFF);
			temp[6] = (byte)((c >> 48) & 0xFF);
			temp[7] = (byte)((c >> 56) & 0xFF);
			return temp;
		}

		/// <summary>
		/// Convert si byte pole do 32bit int pri signed
		/// </summary>
		/// <param name="c"></param>
		public static int ByteArrayToInt(byte[] c) {
			// Only the first four bytes are read; a shorter array throws IndexOutOfRangeException.
			return (ByteArrayToInt(c[0], c[1], c[2], c[3]));
		}

		/// <summary>
		/// Convert si byte pole do 32bit int pri signed
		/// </summary>
		public static int ByteArrayToInt(byte c0, byte c1, byte c2, byte c3) {
			// Bytes are little-endian with c0 lowest. They widen to int, so a c3 of 0x80 or more
			// gives a negative result, which is how IntToByteArray output round-trips.
			return (c3 << 24) |(c2 << 16) | (c1 << 8) | (c0);
		}

		/// <summary>
		/// Convert si byte pole do 64bit long pri signed
		/// </summary>
		/// <param name="c"></param>
		[HasTest("TestLongToByteArr")]
		public static long ByteArrayToLong(byte[] c) {
			return ByteArrayToLong(c[0], c[1], c[2], c[3], c[4], c[5], c[6], c[7]);
		}

		/// <summary>
		/// Convert si byte pole do 64bit long pri signed
		/// </summary>
		[HasTest("TestLongToByteArr")]
		public static long ByteArrayToLong(byte c0, byte c1, byte c2, byte c3, byte c4, byte c5, byte c6, byte c7) {
			// Each byte is widened to long before shifting. An int shifted by 56 would have its
			// shift count masked to 24 and scramble the result.
			return (long)c7 << 56 |
				(long)c6 << 48 |
				(long)c5 << 40 |
				(long)c4 << 32 |
				(long)c3 << 24 |
				(long)c2 << 16 |
				(long)c1 << 8 |
				(long)c0;
		}


		/// <summary>
		/// Convertuje cele pole Intu na byte[]
		/// </summary>
		/// <param name="c"></param>
		public static byte[] IntAraryToByteArray(int[] c) {
			// Each int adds four boxed bytes in little-endian order. ToArray(typeof(byte)) unboxes
			// them into a byte[] of length 4 times c.Length.
			ArrayList arr = new ArrayList(c.Length*4);
			// convertuj
			for(int i=0; i<c.Length; i++) {
                arr.AddRange(IntToByteArray(c[i]));
			}
			// vrat array
			return (byte[])arr.ToArray(typeof(byte));
		}

		public static int[] ByteArrayToIntArray(byte[] c) {
			ArrayList arr = new ArrayList(c.Length/4);
			// vrat array
			for(int i = 4; i <= c.Length; i += 4) {
				arr.Add(ByteArrayToInt(c[i-4], c[i-3], c[i-2], c[i-1]));
			}
			return (int[])arr.ToArray(typeof(int));
		}

		/// <summary>
		/// Prevadi pole hodnot 0..63 na long, jako kdyby v nem byly bity
		/// 0,1,2,3 se prevedou na 1+2+4+8
		/// 
		/// 1,2,5,10
		/// 1 -> 2
		/// 2 -> 4
		/// 5 -> 32
		/// 10 -> 1024
		/// </summary>
		public static long IntArrayToLong(int[] a) {
			long l = 0;
			foreach(int i in a) {
				// Values outside 0..63 are skipped, and the test adds each bit at most once, so
				// {1, 1} gives 2, not 4, and {0,1,2,3} gives 15. Value 63 sets the sign bit and
				// makes the result negative.
				if(i >= 0 && i < 64) {
					long i2 = 1L << i;
					if((i2 & l) == 0)
						l += i2;
				}
			}
			return l;
		}

		/// <summary>
		/// Prevadi cislo 0..63 na long, jako kdyby a byly bity
		/// 0,1,2,3 se prevedou na 1+2+4+8
		/// 
		/// 1 -> 2
		/// 2 -> 4
		/// 5 -> 32
		/// 10 -> 1024
		/// </summary>
		public static long IntArrayToLong(int a) {
			return IntArrayToLong(new int[] { a });
		}

		/// <summary>
		/// Testuje jestli  je IP nastavena
		/// </summary>
		public static bool IsInLong(long l, int ip) {
			bool ret = false;
			if(ip >= 0 && ip < 64) {
				// The range check matters because C# masks a long shift count to six bits, so
				// ip=64 would otherwise test bit 0.
				ret = ((l & ((long)1 << ip)) != 0);
			}
			return ret;
		}
		#endregion
		
		[HasTest("TDIntsToLong")]
		public static long IntsToLong(int a, int b) {
			// b goes through uint so its sign does not spread into the upper half. For example
			// a=1, b=-1 gives 0x00000001FFFFFFFF.
			return ((long)(uint)a << 32) | (uint)b;
		}
		
		[HasTest("TDIntsToLong")]
		public static int[] LongToInts(long c) {
			// The masks keep each half to 32 bits and the int casts reinterpret them in the
			// default unchecked context, so the result is the {a, b} given to IntsToLong.
			return new int[] { (int)((c>>32) & 0xFFFFFFFF), (int)(c & 0xFFFFFFFF) };
		}
		
		public static DataRow[] ToDataRowArray(DataRowCollection drc) {
			DataRow[] drs = new DataRow[drc.Count];
			// A snapshot: rows later added to or removed from the collection are not reflected,
			// though the array holds the same DataRow objects.
			drc.CopyTo(drs, 0);
			return drs;
		}
		
		public static object DBNullToNull(object obj) {
			// Only DBNull is replaced; every other value, including null, is returned as is.
			if(Convert.IsDBNull(obj)) {
				obj = null;
			}
			return obj;
		}

		/// <summary>
		/// Konvertuje QdataSource Image field (bytea) na
		/// byte[].
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static byte[] DbImageToByteArray(object o) {
			// null, DBNull and any value that is not a byte[] all give null.
			if(o is System.DBNull) return null;
			byte[] retObj = null;
			try {
				retObj = (byte[])o;
			}	catch {}
			return retObj;
		}

	}
}
