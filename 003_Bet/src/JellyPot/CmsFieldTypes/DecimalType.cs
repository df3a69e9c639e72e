/*
 * Describes a CMS decimal field with a display precision read from the configuration. Values are
 * stored as text with a dot separator and no grouping. Parse turns that text into a nullable
 * decimal, which Format, FormatAdmin, RealValue and CompareWith all work from. Parse21 and
 * Encode21 convert a second form that holds the number scaled by 100000 as an integer.
 */
namespace Bet.JellyPot.CmsFieldTypes {
	using System;
	using System.Xml;
	using System.Globalization;
	using GalviRen;
	
	
	[Serializable]
	public class DecimalType : CmsFieldType {
		protected LangDepend _langDepend;
		
		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.Decimal; } }
		
		public override bool isSortable { get { return true; } }
		
		public override LangDepend langDepend { get { return _langDepend; } }
		
		/// <summary>
		/// Number of decimal places handed to both formatters; 2 is passed as the fallback when the
		/// precision attribute cannot be read as an integer.
		/// </summary>
		public int precision { get; protected set; }
		
		internal static DecimalType Get(CmsVarType t, XmlNode n)
		{
			return new DecimalType(t, n);
		}
		
		protected DecimalType(CmsVarType t, XmlNode n)
		{
			if (n.NodeType != XmlNodeType.Element || n.Name != "Decimal")
				throw new Exception();
			_varType = t; _fieldName = n.Attributes["name"].Value;
			_langDepend = LangUtils.ParseForField(XmlUtils.Attribute(n, "langDepend"));
			precision = Conv.ToInt(XmlUtils.Attribute(n, "precision"), 2);
		}
		
		public override string Format(Language lang, string value, string formatName)
		{
			decimal? d = Parse(value);
			return FormatUtils.FormatDecimal(lang, d, formatName, precision);
		}
		
		public override string FormatAdmin(Language lang, string value, string formatName)
		{
			decimal? d = Parse(value);
			return FormatUtils.FormatDecimalForAdmin(d, precision);
		}
		
		public static decimal? Parse(string s)
		{
			return Conv.ToDecNullable(s);
		}
		
		/// <summary>
		/// Reads the scaled form: a stored 150000 becomes 1.5. Text the conversion cannot read is
		/// given zero as the default.
		/// </summary>
		internal static decimal Parse21(string s)
		{
			decimal value = Conv.ToDec(s, decimal.Zero);
			value /= 100000;
			return value;
		}
		
		public static string Encode(decimal? d)
		{
			if (d == null) return "";
			// A fresh NumberFormatInfo fixes the separator to a dot and drops grouping, so the
			// output does not follow the current culture; 1234.5 is written as 1234.5.
			NumberFormatInfo ni = new NumberFormatInfo();
			ni.NumberDecimalSeparator = ".";
			ni.NumberGroupSeparator = "";
			string txt = string.Format(ni, "{0}", d);
			return txt;
		}
		
		public static string Encode21(decimal d)
		{
			// Inverse of Parse21: 1.5 times 100000 gives 150000. Math.Round drops digits beyond
			// the fifth decimal place, so 0.000004 becomes 0.
			return Math.Round(d * 100000).ToString();
		}
		
		public override object RealValue(string s)
		{
			return Parse(s);
		}
		
		public override int CompareWith(string valueA, string valueB)
		{
			decimal? a = Parse(valueA), b = Parse(valueB);
			// Null handling
			if (a == null && b == null) return 0;
			// Values that Parse returns as null sort before every number.
			if (a == null) return -1;
			if (b == null) return 1;
			// Vlastni cislo
			return a.Value.CompareTo(b.Value);
		}
	
	}
}
