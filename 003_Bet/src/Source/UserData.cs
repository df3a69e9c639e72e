/*
 * Holds a user's named string fields in a dictionary and converts them to and from a UserData XML
 * element with one Field child per entry.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GalviRen;

namespace Bet.JellyPot
{
	public class UserData
	{
		protected Dictionary<string, string> h;

		/// <summary>
		/// Indexer pro values
		/// </summary>
		public string this[string key]
		{
			get
			{
				// A missing key reads as null instead of throwing.
				if (!h.ContainsKey(key)) return null;
				return h[key];
			}
			set
			{
				// Assigning null removes the key, so stored values are never null.
				if (value == null && h.ContainsKey(key))
					h.Remove(key);
				else if (value != null)
					h[key] = value;
			}
		} //this

		public bool HasKey(string key)
		{
			return h.ContainsKey(key);
		}

		public int Count
		{
			get { return h.Count; }
		}

		/// <summary>
		/// Returns a new array on each call, so changing it does not affect the data.
		/// </summary>
		public string[] keys
		{
			get
			{
				var l = new string[h.Count];
				h.Keys.CopyTo(l, 0);
				return l;
			}
		}

		public UserData()
		{
			h = new Dictionary<string, string>();
		}


		/// <summary>
		/// Copies each entry into this object's own dictionary.
		/// </summary>
		internal UserData(UserData data)
			: this()
		{
			foreach (string n in data.h.Keys)
				h[n] = data.h[n];
		} //konstr

		/// <summary>
		/// Produces a UserData element with v="1.0" and the fields as children; setting InnerText
		/// escapes the values.
		/// </summary>
		internal string XmlCode()
		{
			var xDoc = new XmlDocument();
			var el = xDoc.CreateElement("UserData");
			el.SetAttribute("v", "1.0");
			xDoc.AppendChild(el);
			XmlCode(ref el);
			return xDoc.OuterXml;
		} //XmlCode()
		internal void XmlCode(ref XmlElement el)
		{
			foreach (string n in h.Keys)
			{
				var xF = el.OwnerDocument.CreateElement("Field");
				xF.SetAttribute("name", n);
				el.AppendChild(xF);
				xF.InnerText = h[n];
			} //foreach
		} //XmlCode
		/// <summary>
		/// Null, or an element not named UserData, gives an empty UserData. Non-element children
		/// and elements not named Field are ignored, and a repeated name keeps the last value.
		/// </summary>
		internal static UserData Parse(XmlElement el)
		{
			var ud = new UserData();
			if (el == null || !Strings.Compare(el.Name, "UserData", Case.Senzitive))
				return ud;

			XmlNode xN;
			foreach (object o in el.ChildNodes)
			{
				xN = o as XmlNode;
				if (xN is XmlElement && xN.Name.Equals("Field"))
					ud[xN.Attributes["name"].Value] = xN.InnerText;
			} //foreach

			return ud;
		} //Parse()
	} //UserData
} //namespace Bet.JellyPot
