/*
 * Describes a CMS field holding a date with a time, stored as a fourteen-digit yyyyMMddHHmmss
 * string. A field is built from a DateTime element of the configuration XML through Get, or blank
 * through GetNew with no language dependence. Stored strings go through Parse, which backs Format
 * for display and both RealValue and CompareWith. Encode writes a DateTime back into the stored
 * form, and DefaultValue rewrites a configured default into that same form.
 */
namespace Bet.JellyPot.CmsFieldTypes {
	using System;
	using System.Xml;
	using GalviRen;
	
	
	[Serializable]
	public class DateTimeType : CmsFieldType {
		/// <summary>
		/// Language dependence read from the langDepend attribute; instances made by GetNew get
		/// None.
		/// </summary>
		protected LangDepend _langDepend;
		
		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.DateTime; } }
		
		public override bool isSortable { get { return true; } }
		
		public override LangDepend langDepend { get { return _langDepend; } }
		
		internal static DateTimeType Get(CmsVarType t, XmlNode n)
		{
			return new DateTimeType(t, n);
		}
		
		protected DateTimeType(CmsVarType t, XmlNode n)
		{
			// Only an element named DateTime is accepted; any other node aborts construction.
			if (n.NodeType != XmlNodeType.Element || n.Name != "DateTime")
				throw new Exception();
			_varType = t; _fieldName = n.Attributes["name"].Value;
			_langDepend = LangUtils.ParseForField(XmlUtils.Attribute(n, "langDepend"));
		}
		
		internal static DateTimeType GetNew() { return new DateTimeType(); }
		
		protected DateTimeType() { _langDepend = LangDepend.None; }
		
		public override string Format(Language lang, string value, string formatName)
		{
			DateTime d = Parse(value);
			return FormatUtils.FormatDate(lang, d, formatName, FormatUtils.DateFormatOption.withTime);
		}
		
		public override object RealValue(string value)
		{
			return Parse(value);
		}
		
		/// <summary>
		/// Tries the compact stored form first. Any string it cannot read leaves DateTime.MinValue,
		/// which switches to the fallback: the text is split at its first space into a date part
		/// and a time part, each read by the Conv helpers. A string with no space is all date, and
		/// its time part stays empty.
		/// </summary>
		public static DateTime Parse(string s)
		{
			DateTime d = DateTime.MinValue;
			// Datum a čas
			try { d = DateTime.ParseExact(s, "yyyyMMddHHmmss", 
				System.Globalization.CultureInfo.CurrentCulture); }catch{}
			// Datum nebo čas
			if (d == DateTime.MinValue)
			{
				string date = s.Trim(), time = "";
				int sp = date.IndexOf(" ");
				if (sp > -1) {time = Strings.Substring_ext(date, sp, 0).Trim(); date = Strings.Substring_ext(date, 0, sp).Trim();}
				TimeSpan t = TimeSpan.Zero;
				// A date part of exactly "0" passes the current time of day as the default to the
				// time conversion; otherwise the default is zero.
				if (date == "0") t = DateTime.Now.TimeOfDay;
				d = Conv.CzDateToDate(date, DateTime.MinValue) + Conv.CzCasToTime(time, t);
			}
			return d;
		}
		
		/// <summary>
		/// Writes a four-digit year and then two digits each for month, day, hour, minute and
		/// second, the form Parse tries first.
		/// </summary>
		public static string Encode(DateTime d) { return string.Format("{0:yyyyMMddHHmmss}", d); }
		
		public override string DefaultValue {
			get
			{
				string value = base.DefaultValue;
				if (value != "")
				{
					// A default that JPDateUtils can interpret is rewritten into the stored form;
					// anything else is returned as configured.
					DateTime? nDate = JPDateUtils.ParseDefaultValue(value);
					if (nDate != null) value = Encode(nDate.Value);
				}
				return value;
			}
		}
		
		/// <summary>
		/// Orders by the parsed DateTime rather than by the text.
		/// </summary>
		public override int CompareWith(string valueA, string valueB)
		{
			return Parse(valueA).CompareTo(Parse(valueB));
		}
	}
	
}
