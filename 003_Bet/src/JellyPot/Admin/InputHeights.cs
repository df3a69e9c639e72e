using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Bet.AppBase.UI;
using GalviRen;
using System.Xml.Schema;

namespace Bet.JellyPot.Admin
{
	/// <summary> Seznam roztažení textarea ovládačů v uživatelských nastaveních.</summary>
	public class InputHeights : IXmlSerializable
	{
		protected Dictionary<string, int> _dic;

		/// <summary> Konstruktor</summary>
		public InputHeights()
		{
			_dic = new Dictionary<string, int>();
		}

		#region Indexer

		/// <summary> Lze načíst nebo nastavit výšku textarea pro daný ovládač, pomocí indexu (atribut principal).</summary>
		public int this[string key]
		{
			get
			{
				int h = 0;
				if (key != null && key != "" && _dic.ContainsKey(key))
				{
					h = _dic[key];
				}

				return h;
			}
			set
			{
				if (key != null && key != "")
				{
					_dic[key] = value;
				}
			}
		}

		#endregion

		#region Copy constructor

		/// <summary> Copy konstruktor.</summary>
		public InputHeights(InputHeights p) : this()
		{
			foreach (string key in p._dic.Keys)
			{
				this._dic[key] = p._dic[key];
			}
		}

		#endregion

		#region Serializace

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			string s = reader.ReadInnerXml();
			foreach (string pair in Strings.SplitAndTrim(s, ","))
			{
				if (pair != "")
				{
					string[] x = Strings.SplitAndTrim(pair, ":");
					_dic[x[0]] = Conv.ToInt(x[1]);
				}
			}
		}

		public void WriteXml(XmlWriter w)
		{
			if (_dic == null) return;
			List<string> l = new List<string>();
			foreach (string s in _dic.Keys)
			{
				l.Add(string.Format("{0}: {1}", s, _dic[s]));
			}
			w.WriteString(Strings.Join(", ", l.ToArray()));
		}
		#endregion
		

		/// <summary> Vypočítá výchozí pixelovou výšku textového boxu odvozeně ze zadané velikosti.</summary>
		public static int GetHeight(string typeName, string fieldName)
		{
			// vysku spocitanou podle velikosti pole v elementu size z CMS.config
			string tfName = string.Format("{0}.{1}", typeName, fieldName);
			int h = UserPrefs.Current.mainAdmin.inputHeights[tfName];
			if (h > 0)
			{
				h = Math.Max(h, 38);
			}
			else
			{
				int size = Conv.ToInt(SiteConfig.Current.GetNodeValue(
					"/Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]/@size",
					typeName, fieldName), 5);
				h = size * 24 + 14;
			}
			return h;
		}


		/// <summary> Vypočítá výchozí pixelovou výšku textového boxu v administračním ovládači odkazu na kolekci.</summary>
		public static int GetRefColHeight(string typeAndFieldName)
		{
			string fieldId = typeAndFieldName;
			int h = UserPrefs.Current.mainAdmin.inputHeights[fieldId];
			if (h > 0)
			{
				h = Math.Max(h, 50);
			}
			else
			{
				h = 124;
			}
			return h;
		}
	}
}
