using System;
using System.Text.RegularExpressions;
using System.Xml;
using GalviRen;

namespace Bet.JellyPot
{
	public static class FormatUtils
	{

		// Regex pro format stringy ve tvaru "nazev+3d"
		static Regex reDateMove = new Regex(@"^(?<name>\w*)\+(?<count>\d+)(?<unit>(d|m|y))$", RegexOptions.Compiled);

		public static string FormatDate(Language lang, DateTime d, string formatName)
		{
			return FormatDate(lang, d, formatName, DateFormatOption.withoutTime);
		}

		public static string FormatDate(Language lang, DateTime d, string formatName, bool withTime)
		{
			return FormatDate(lang, d, formatName, withTime ? DateFormatOption.withTime : DateFormatOption.withoutTime);
		}

		internal enum DateFormatOption
		{
			withoutTime,
			withTime
		}

		internal static string FormatDate(Language lang, DateTime d, string formatName, DateFormatOption withTime)
		{
			if (d == DateTime.MinValue)
				return "";

			if (GalviRen.Strings.IsNullOrEmpty(formatName))
			{
				// pouzij standardni format defrivat z kultury aktualniho langu
				string df = (withTime == DateFormatOption.withTime) ? "d'/'M'/'yyyy, H:mm" : "d'/'M'/'yyyy";
				return string.Format(lang.cultureInfo, "{0:" + df + "}", d);
			}

			// zpracovani patternu, ktery ma ve tvaru pojmenovateho, tedy nejakyho stringu bez mezer?
			// pokud obsahuje +, je to konkretni tvar combinaceho patternu
			// pokud obsahuje jen patternname, tak se rozparsuje
			// jinak je to uz string idoucy do stringformatu

			string s = formatName;
			DateTime d1 = d;

			if (formatName.Contains("+"))
			{
				// pokud je to nejaky specialni tvar typu "x+3d"
				Match mm = reDateMove.Match(formatName);
				if (!mm.Success)
					throw new CmsFormatException("{0} is not valid format name.", formatName);

				int cnt = GalviRen.Conv.ToInt(mm.Groups["count"].Value);
				string unit = mm.Groups["unit"].Value;
				if (Strings.Compare(unit, "y", Case.Senzitive))
					d1 = d.AddYears(cnt);
				else if (Strings.Compare(unit, "m", Case.Senzitive))
					d1 = d.AddMonths(cnt);
				else
					d1 = d.AddDays(cnt);
				s = mm.Groups["name"].Value;
			}

			// puredny format bez '+'
			FormatInfo fi = FormatInfo.GetFormat(s);
			string sf = (fi == null) ? formatName : fi.formatString;
			var ci = (fi == null) ? lang.cultureInfo : fi.cultureInfo;
			if (ci == null) ci = lang.cultureInfo;

			string result = null;
			try
			{
				result = string.Format(ci, "{0:" + sf + "}", d1);
			}
			catch (System.FormatException ex)
			{
				// nepodarilo se namapovat datum, format string je chybny
				throw new CmsFormatException("{0} is not valid format name.", formatName);
			}
			if (Glob.runMode == RunMode.Debug &&
				fi == null &&
				Strings.Compare(result, formatName, Case.Senzitive))
			{
				// nezformatovalo se spravne - provedeme kontrolu na definovane formaty a pripadne vyhodime vyjimky
				// pokud result == formatname, asi se nejedna o source string. poznamenat si nekde
				throw new CmsFormatException("{0} is not valid format name.", formatName);
			}

			return result;
		}

		public static string FormatBool(string v)
		{
			return v;
		}

		public static string FormatInt(Language lang, int? value, string formatName)
		{
			if (Strings.IsNullOrEmpty(formatName))
			{
				if (!value.HasValue) return "";
				return value.ToString();
			}

			if (formatName == "forJs" || formatName == "jsCode")
			{
				if (!value.HasValue)
					return "undefined";
				return value.ToString();
			}

			if (formatName == "jsonCode")
			{
				if (!value.HasValue)
					return "null";
				return value.ToString();
			}

			if (!value.HasValue)
				return "null";

			int val = value.Value;

			// puredny format
			FormatInfo fi = FormatInfo.GetFormat(formatName);
			string sf = (fi == null) ? formatName : fi.formatString;
			System.Globalization.CultureInfo ci = (fi == null) ? lang.cultureInfo : fi.cultureInfo;
			if (ci == null) ci = lang.cultureInfo;

			string result = null;
			try
			{
				result = string.Format(ci, "{0:" + sf + "}", val);
			}
			catch (System.FormatException ex)
			{
				throw new CmsFormatException("{0} is not valid format name.", formatName);
			}

			if (Glob.runMode == RunMode.Debug &&
				fi == null &&
				Strings.Compare(result, formatName, Case.Senzitive) && !Strings.StartsWith_ext(formatName, "0"))
			{
				// nezformatovalo se spravne - provedeme kontrolu na definovane formaty a pripadne vyhodime vyjimky
				// pokud result == formatname, asi se nejedna o source string. poznamenat si nekde
				throw new CmsFormatException("{0} is not valid format name.", formatName);
			}

			return result;
		}

		[HasTestAttribute("T1, T2")]
		public static string FormatDecimal(Language lang, decimal? value, string formatName, int precision)
		{
			string result = "";

			if (Strings.IsNullOrEmpty(formatName))
			{
				if (!value.HasValue) return "";

				decimal v = value.Value;

				// format defaultni = pohyblivy pocet decimal pointu + grupovani po 3 mezerami
				string df = (precision == 0) ? "{0:#,##0}" : "{0:#,##0." + Strings.Repeat("0", precision) + "}";
				return string.Format(lang.cultureInfo, df, v);
			}


			// Z nejakeho zakomplikovaneho duvodu se JS nehodi uplne lokalni cislo s nelichou cislobou, ale musi to byt v anglictine...
			if (formatName == "forJs" || formatName == "jsCode" || formatName == "jsonCode")
			{
				if (!value.HasValue)
				{
					return (formatName == "jsonCode") ? "null" : "undefined";
				}

				System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
				nfi.NumberDecimalSeparator = ".";
				nfi.NumberGroupSeparator = "";
				decimal v = value.Value;
				string s = v.ToString(nfi);
				return s;
			}

			// priprava poradnych formatu v anglictine, stejne jako v Adminu
			// sem zatim jen deci, dokud nebudou formaty definovany v configu
			if (formatName == "xDec")
			{
				if (!value.HasValue) return "";

				decimal v = value.Value;

				// format defaultni = pohyblivy pocet decimal pointu + grupovani po 3 mezerami
				string df = "{0:#,##0." + Strings.Repeat("0", precision) + "}";
				if (precision == 0)
					df = "{0:#,##0}";

				System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-GB");
				ci.NumberFormat.NumberDecimalSeparator = ".";
				ci.NumberFormat.NumberGroupSeparator = "";

				string r = string.Format(ci, df, v);
				return r;
			}

			if (!value.HasValue) return "";
			decimal val = value.Value;

			// puredny format
			FormatInfo fi = FormatInfo.GetFormat(formatName);
			string sf = (fi == null) ? formatName : fi.formatString;
			System.Globalization.CultureInfo ci2 = (fi == null) ? lang.cultureInfo : fi.cultureInfo;
			if (ci2 == null) ci2 = lang.cultureInfo;

			try
			{
				result = string.Format(ci2, "{0:" + sf + "}", val);
			}
			catch (System.FormatException ex)
			{
				// nepodarilo se namapovat cislo, format string je chybny
				throw new CmsFormatException("{0} is not valid format name.", formatName);
			}
			if (Glob.runMode == RunMode.Debug &&
				fi == null &&
				Strings.Compare(result, formatName, Case.Senzitive) && !Strings.StartsWith_ext(formatName, "0"))
			{
				// nezformatovalo se spravne - provedeme kontrolu na definovane formaty a pripadne vyhodime vyjimky
				// pokud result == formatname, asi se nejedna o source string. poznamenat si nekde
				throw new CmsFormatException("{0} is not valid format name.", formatName);
			}

			return result;
		}


		/// <summary>
		/// Naformatuje s CS cislem pro adminove edity
		/// </summary>
		internal static string FormatDecimalForAdmin(decimal? value, int precision)
		{
			if (!value.HasValue) return "";

			// format defaultni = pohyblivy pocet decimal pointu + grupovani po 3 mezerami
			string df = (precision == 0) ? "{0:#,##0}" : "{0:#,##0." + Strings.Repeat("0", precision) + "}";

			System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("cs-CZ");
			string r = string.Format(ci, df, value);
			return r;
		}

		// Interpreturje text, pokud to chce format.
		// Pokud nema zadny format, vrati se jen interpretovany text
		[HasTestAttribute("T3, T4, T5")]
		public static string FormatText(string value, TextInterpretation txInpret, string formatName)
		{
			if (value == null) return null;

			string f = formatName;
			FormatInfo fi = null;
			if (!Strings.IsNullOrEmpty(formatName))
			{
				fi = FormatInfo.GetFormat(formatName);
				if (fi != null)
					f = fi.formatString;
			}

			// rawText ... dame z data, co je
			if (f == "rawText")
				return value;

			// Interpretuj text MarkDownem/html/atd - distribuovano ze stranek
			string val = InterpretText(value, txInpret);

			if (Strings.IsNullOrEmpty(f))
			{
				return val;
			}

			if (f == "interpretedText")
				return val;

			if (f == "plainText")
				return HtmlUtils.RemoveAllTags(val);

			if (f == "code" || f == "htmlCode")
				return HtmlUtils.ToHtml(val);

			if (f == "jsCode")
			{
				string val2 = val
					.Replace(@"\", @"\\")
					.Replace(@"'", @"\'")
					.Replace("\r\n", @"\n")
					.Replace("\r", @"\n")
					.Replace("\n", @"\n")
					.Replace("\t", @"\t")
					.Replace("\f", @"\f")
					.Replace("\b", @"\b");
				return val2;
			}

			if (f == "jsonCode")
			{
				string val2 = val
					.Replace(@"\", @"\\")
					.Replace("\"", "\\\"")
					.Replace("\r\n", @"\n")
					.Replace("\r", @"\n")
					.Replace("\n", @"\n")
					.Replace("\t", @"\t")
					.Replace("\f", @"\f")
					.Replace("\b", @"\b");
				return val2;
			}

			// orez na pozadovanou delku - trik na orez na x znaku
			// pouzit jako "length:200" nebo "length:0" pokud se nema orezavat.
			if (Strings.StartsWith_ext(f, "length"))
			{
				string[] fss = f.Split(':');
				int max = (fss.Length == 2) ? GalviRen.Conv.ToInt(fss[1]) : 0;
				if (max > 0)
				{
					// nejprve odstranit tagy
					val = HtmlUtils.RemoveAllTags(val);
					if (max > val.Length) return val;

					// pokud je max vetsi nez pocet znaku, nechat
					// a orezat
					val = val.Substring(0, max);

					// oriznout na posledni cele slovo + pak pridat na konec neco, napr. prazdnejsi dilek mezery
					int i = val.LastIndexOf(" ");
					if (i > 1)
					{
						// orize
						val = val.Substring(0, i).Trim() + "&nbsp;...";
					}
					else
					{
						// nesedi to, proste upne
						val += "&nbsp;...";
					}

					// naformatovat, aby to odpovidalo html typografickym pravidlum
					val = HtmlUtils.HtmlPredlozky(val);
					val = HtmlUtils.HtmlCisla(val);
					return val;
				}
			}

			if (Glob.runMode == RunMode.Debug)
			{
				// nezformatovalo se spravne - provedeme kontrolu na definovane formaty a pripadne vyhodime vyjimky
				// pokud result == formatname, asi se nejedna o source string. poznamenat si nekde
				if (fi != null)
					throw new CmsFormatException("{0} is not valid format string. (defined in format {1})", f, formatName);
				else
					throw new CmsFormatException("{0} is not valid format name.", formatName);
			}

			return val;

		}

		private static string InterpretText(string v, TextInterpretation txInpret)
		{
			if (txInpret == TextInterpretation.Html)
			{
				v = HtmlUtils.ToHtml(v);
				v = HtmlUtils.HtmlPredlozky(v);
				v = HtmlUtils.HtmlCisla(v);
			}
			else if (txInpret == TextInterpretation.InlineRest)
			{
				v = Rest.SimpleFormat(v);
			}
			else if (txInpret == TextInterpretation.Rest)
			{
				v = Rest.Format(v);
			}

			return v;
		}

		public static ItemFormatType GetItemFormatType(XmlNode n)
		{
			string itemFormatType = GalviRen.XmlUtils.Attribute(n, "itemFormatType");
			return GetItemFormatType(itemFormatType);
		}

		public static ItemFormatType GetItemFormatType(string s)
		{
			ItemFormatType itm = ItemFormatType.Text;
			if (s == "img")
				itm = ItemFormatType.Img;
			return itm;
		}



		/// <summary>
		/// Ziska format info. Odpovida FormatInfo.GetFormat.
		/// </summary>
		public static FormatInfo GetFormat(string formatName)
		{
			return FormatInfo.GetFormat(formatName);
		}


	}


}
