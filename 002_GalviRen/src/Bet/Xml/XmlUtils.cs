using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security;
using System.Xml;
using System.Xml.Schema;

namespace GalviRen
{
	/// <summary>
	/// Pomocné metody pro práci s XML: atributy, načtení a validace souboru, datum v atributech.
	/// </summary>
	public static class XmlUtils
	{
		#region atributy
		/// <summary>
		/// Hodnota atributu; "" když atribut (nebo uzel) chybí.
		/// </summary>
		public static string Attribute(this XmlNode n, string name)
		{
			return AttributeNull(n, name) ?? "";
		}

		/// <summary>
		/// Hodnota atributu; null když atribut (nebo uzel) chybí.
		/// </summary>
		public static string AttributeNull(XmlNode n, string name)
		{
			XmlAttribute a = n == null || n.Attributes == null ? null : n.Attributes[name];
			return a == null ? null : a.Value;
		}

		/// <summary>
		/// Nastaví atribut, je-li hodnota neprázdná; prázdnou hodnotou atribut odebere.
		/// </summary>
		public static void SetNotEmptyAttribute(XmlElement el, string name, string value)
		{
			if (String.IsNullOrEmpty(value))
				el.RemoveAttribute(name);
			else
				el.SetAttribute(name, value);
		}

		/// <summary>
		/// Nastaví atribut z libovolné hodnoty (bool, datum, číslo v invariantním tvaru); null atribut odebere.
		/// </summary>
		public static void SetAttributeX(XmlElement el, string name, object value)
		{
			if (value == null)
				el.RemoveAttribute(name);
			else if (value is bool)
				el.SetAttribute(name, XBool((bool)value));
			else if (value is DateTime)
				el.SetAttribute(name, FormatCzDateTime((DateTime)value));
			else if (value is IFormattable)
				el.SetAttribute(name, ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
			else
				el.SetAttribute(name, value.ToString());
		}

		/// <summary>
		/// Textová podoba bool v XML.
		/// </summary>
		public static string XBool(bool b)
		{
			return b ? "true" : "false";
		}
		#endregion

		#region entity
		/// <summary>
		/// Nahradí znaky, které nesmí stát v XML textu či atributu, entitami.
		/// </summary>
		public static string CodeEntities(string s)
		{
			return s == null ? null : SecurityElement.Escape(s);
		}

		/// <summary>
		/// Hodnota pro atribut (i v XPath literálu v uvozovkách).
		/// </summary>
		public static string ToXmlAttribute(string s)
		{
			return CodeEntities(s);
		}

		/// <summary>
		/// Text pro obsah XML elementu.
		/// </summary>
		public static string ToXml(string s)
		{
			return CodeEntities(s);
		}
		#endregion

		#region datum
		static readonly string[] czFormats = { "d.M.yyyy H:mm:ss", "d.M.yyyy H:mm:ss.fff", "d.M.yyyy H:mm", "d.M.yyyy" };

		/// <summary>
		/// Datum a čas v českém tvaru, jak se ukládá do atributů: 31.12.2016 23:59:59
		/// </summary>
		public static string FormatCzDateTime(DateTime d)
		{
			return d.ToString("d.M.yyyy H:mm:ss", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Přečte datum v českém tvaru (FormatCzDateTime) nebo v tvaru XML (2016-12-31T23:59:59); jinak DateTime.MinValue.
		/// </summary>
		public static DateTime ParseDate(string s)
		{
			return ParseDate(s, DateTime.MinValue);
		}

		/// <summary>
		/// Přečte datum v českém tvaru (FormatCzDateTime) nebo v tvaru XML (2016-12-31T23:59:59); jinak defaultValue.
		/// </summary>
		public static DateTime ParseDate(string s, DateTime defaultValue)
		{
			if (String.IsNullOrEmpty(s)) return defaultValue;
			DateTime d;
			if (DateTime.TryParseExact(s.Trim(), czFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
				return d;
			if (DateTime.TryParse(s.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out d))
				return d;
			return defaultValue;
		}
		#endregion

		#region soubory
		/// <summary>
		/// Načte XML soubor; chybí-li, vyhodí FileNotFoundException.
		/// </summary>
		public static XmlDocument LoadXml(string path)
		{
			CheckExists(path);
			XmlDocument x = new XmlDocument();
			x.XmlResolver = null;
			x.Load(path);
			return x;
		}

		static void CheckExists(string path)
		{
			if (!File.Exists(path))
				throw new FileNotFoundException(String.Format("Soubor {0} nebyl nalezen.", path), path);
		}

		/// <summary>
		/// Načte XML soubor a ověří ho proti schématu; neodpovídá-li, vyhodí XmlNotValidException se seznamem chyb.
		/// </summary>
		public static XmlDocument Valide(string xmlPath, string xsdPath)
		{
			List<string> errs = new List<string>();
			XmlReaderSettings rs = new XmlReaderSettings();
			rs.ValidationType = ValidationType.Schema;
			rs.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
			rs.ValidationEventHandler += (sender, e) =>
				errs.Add(String.Format("({0}, {1}) {2}", e.Exception.LineNumber, e.Exception.LinePosition, e.Message));
			XmlDocument x = new XmlDocument();
			try
			{
				CheckExists(xmlPath);
				rs.Schemas.Add(null, xsdPath);
				using (XmlReader r = XmlReader.Create(xmlPath, rs))
					x.Load(r);
			}
			catch (XmlException e)
			{
				errs.Add(String.Format("({0}, {1}) {2}", e.LineNumber, e.LinePosition, e.Message));
			}
			catch (XmlSchemaException e)
			{
				errs.Add(String.Format("({0}, {1}) {2}", e.LineNumber, e.LinePosition, e.Message));
			}
			if (errs.Count > 0)
				throw new XmlNotValidException(String.Format("Soubor {0} neodpovídá schématu {1}.", xmlPath, xsdPath), errs.ToArray());
			return x;
		}
		#endregion
	}
}
