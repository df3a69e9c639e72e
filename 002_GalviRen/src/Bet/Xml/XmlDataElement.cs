using System;
using System.Collections.Generic;
using System.Xml;

namespace Bet.Xml
{
	/// <summary>
	/// XML element s daty (řádky z databáze, uživatel, období ...). Převádí se na XmlElement i z něj;
	/// z XmlDocument se bere jeho kořenový element.
	/// </summary>
	public class XmlDataElement
	{
		private readonly XmlElement _element;

		public XmlDataElement(XmlElement element)
		{
			_element = element;
		}

		/// <summary>
		/// Dceřiné elementy (např. jednotlivé řádky)
		/// </summary>
		public IEnumerable<XmlDataElement> ChildElements
		{
			get
			{
				foreach (XmlNode n in _element.ChildNodes)
					if (n is XmlElement)
						yield return new XmlDataElement((XmlElement)n);
			}
		}

		#region static
		/// <summary>
		/// Řádky XML z databáze (&lt;row .../&gt;&lt;row .../&gt;) pod kořenovým elementem data; null pro null či DBNull.
		/// </summary>
		public static XmlDataElement FromDbXmlRows(object o)
		{
			if (o == null || o == DBNull.Value) return null;
			return Parse("<data>" + o + "</data>");
		}

		/// <summary>
		/// Starší název pro FromDbXmlRows.
		/// </summary>
		public static XmlDataElement FromXmlDbDataRows(object o)
		{
			return FromDbXmlRows(o);
		}

		/// <summary>
		/// Jeden XML element z databáze; null pro null či DBNull.
		/// </summary>
		public static XmlDataElement FromDbXmlElement(object o)
		{
			if (o == null || o == DBNull.Value) return null;
			return Parse(o.ToString());
		}

		/// <summary>
		/// Element, na kterém stojí reader, s celým jeho obsahem; reader se posune za něj.
		/// </summary>
		public static XmlDataElement FromXmlSubtree(XmlReader reader)
		{
			XmlDocument doc = new XmlDocument();
			return new XmlDataElement((XmlElement)doc.ReadNode(reader));
		}

		private static XmlDataElement Parse(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			return new XmlDataElement(doc.DocumentElement);
		}
		#endregion

		#region operators
		public static implicit operator XmlElement(XmlDataElement x)
		{
			return x == null ? null : x._element;
		}

		public static explicit operator XmlDataElement(XmlElement e)
		{
			return e == null ? null : new XmlDataElement(e);
		}

		public static explicit operator XmlDataElement(XmlDocument d)
		{
			return d == null ? null : new XmlDataElement(d.DocumentElement);
		}
		#endregion
	}
}
