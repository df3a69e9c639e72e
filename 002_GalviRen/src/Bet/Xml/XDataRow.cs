using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GalviRen;

namespace Bet.Xml
{
	/// <summary>
	/// Jeden řádek dat jako XML element s atributy (&lt;Obdobi datumOd="..." /&gt;), např. pro parametr SQL dotazu.
	/// </summary>
	public class XDataRow
	{
		private readonly string _elementName;
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		private readonly List<string> _names = new List<string>();

		public XDataRow(string elementName)
		{
			_elementName = elementName;
		}

		public object this[string name]
		{
			get { object o; return _values.TryGetValue(name, out o) ? o : null; }
			set
			{
				if (!_values.ContainsKey(name)) _names.Add(name);
				_values[name] = value;
			}
		}

		/// <summary>
		/// Element s atributy v pořadí zápisu; null hodnoty se vynechají, datum je v tvaru XML.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append('<').Append(_elementName);
			foreach (string name in _names)
			{
				object v = _values[name];
				if (v == null || v == DBNull.Value) continue;
				string s;
				if (v is DateTime) s = ((DateTime)v).ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture);
				else if (v is bool) s = XmlUtils.XBool((bool)v);
				else if (v is IFormattable) s = ((IFormattable)v).ToString(null, CultureInfo.InvariantCulture);
				else s = v.ToString();
				sb.AppendFormat(" {0}=\"{1}\"", name, XmlUtils.CodeEntities(s));
			}
			sb.Append(" />");
			return sb.ToString();
		}
	}
}
