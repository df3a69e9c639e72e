/*
 * Holds named formats defined by Format elements in the site config, each with a name, a format
 * string and an optional culture name. GetFormatsForCache builds one instance per /Formats/Format
 * node, and GetFormat looks a name up through SiteConfigCacheObject instead of reading the config
 * again.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GalviRen;

namespace Bet.JellyPot
{
	/// <summary>
	/// Prace s pojmenovanymi formaty. Definovane v configu, format tag.
	/// </summary>
	public class FormatInfo
	{
		public string formatName { get; protected set; }
		public string formatString { get; protected set; }
		public string cultureName { get; protected set; }

		public System.Globalization.CultureInfo cultureInfo
		{
			get
			{
				if (!isCultureDefined)
					return null;
                // A new CultureInfo is built from the stored name on every read of this property.
                var ci = new System.Globalization.CultureInfo(cultureName);
				return ci;
			}

		}

		public bool isCultureDefined
		{
			get
			{
				return cultureName != null;
			}
		}

		protected FormatInfo(XmlElement x)
		{
			formatName = XmlUtils.Attribute(x, "name");
			formatString = XmlUtils.Attribute(x, "format");
			// isCultureDefined treats a null cultureName as no culture, and cultureInfo then
			// returns null.
			cultureName = XmlUtils.AttributeNull(x, "culture");
		}

		/// <summary>
		/// Ziska format info z configu
		/// </summary>
		public static FormatInfo GetFormat(string formatName)
		{
			return SiteConfigCacheObject.GetFormat(formatName);
		}

		/// <summary>
		/// Nacte definovane formaty do cache
		/// </summary>
		internal static FormatInfo[] GetFormatsForCache()
		{
			List<FormatInfo> l = new List<FormatInfo>();

			// The nodes are read in config order, so the array keeps that order.
			XmlNodeList xx = SiteConfig.Current.GetNodes("/Formats/Format");
			foreach (XmlElement x in xx)
			{
				FormatInfo fi = new FormatInfo(x);
				l.Add(fi);
			}

			return l.ToArray();
		}
	}


}
