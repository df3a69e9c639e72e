/*
 * Describes a CMS date field without a time of day, configured by a Date element. It stores values
 * in the same yyyyMMddHHmmss string as the date-time field. Every read through Parse drops the
 * time of day, so formatting, RealValue and sorting all see midnight of the stored day.
 */
namespace Bet.JellyPot.CmsFieldTypes {
	using System;
	using System.Xml;
	using GalviRen;
	
	
	[Serializable]
	public class DateType : CmsFieldType {
		protected LangDepend _langDepend;
		
		public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.Date; } }
		
		public override bool isSortable { get { return true; } }
		
		public override LangDepend langDepend { get { return _langDepend; } }
		
		internal static DateType Get(CmsVarType t, XmlNode n)
		{
			return new DateType(t, n);
		}
		
		protected DateType(CmsVarType t, XmlNode n)
		{
			if (n.NodeType != XmlNodeType.Element || n.Name != "Date")
				throw new Exception();
			_varType = t; _fieldName = n.Attributes["name"].Value;
			_langDepend = LangUtils.ParseForField(XmlUtils.Attribute(n, "langDepend"));
		}
		
		public override string Format(Language lang, string value, string formatName)
		{
			DateTime d = Parse(value);
			return FormatUtils.FormatDate(lang, d, formatName, FormatUtils.DateFormatOption.withoutTime);
		}
		
		public static DateTime Parse(string s)
		{
			// Starting at DateTime.MinValue lets the check below detect a failed exact parse.
			DateTime d = DateTime.MinValue;
			// Datum a čas
			try { d = DateTime.ParseExact(s, "yyyyMMddHHmmss", 
				System.Globalization.CultureInfo.CurrentCulture); }catch{}
			// Datum
			if (d == DateTime.MinValue) d = Conv.CzDateToDate(s, DateTime.MinValue);
			// Bez času
			return d.Date;
		}
		
		/// <summary>
		/// Keeps the full date-time pattern, so a stored value that carries a time still parses
		/// here and loses only the time part.
		/// </summary>
		public static string Encode(DateTime d) { return string.Format("{0:yyyyMMddHHmmss}", d); }
		
		public override object RealValue(string value)
		{
			return Parse(value);
		}
		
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
		
		public override int CompareWith(string valueA, string valueB)
		{
			// Both sides are truncated to the day, so two values on the same day compare equal.
			return Parse(valueA).CompareTo(Parse(valueB));
		}
	}
	
}
