/*
 * Finds a MIME type for a file name by matching its extension against the ext attribute of type
 * elements in an XML config. The config is loaded only on a cache miss and is then cached with a
 * 15-minute sliding expiry.
 */
using System;
using System.Web;
using Bet.AppBase;
using System.Xml;
using GalviRen;
using System.IO;

namespace Bet.JellyPot.UI {
	public class MimeUtils {
		protected MimeUtils(){}

		
		public static void SaveToCache(XmlDocument xmlMimes) {
			CacheManager.SaveSliding(Ca.MimeTypes, xmlMimes, TimeSpan.FromMinutes(15));
		}

		protected static XmlDocument GetFromCache() {
			return (XmlDocument)CacheManager.Get(Ca.MimeTypes);
		}

		public static string GetMime(string file) {
			// Lowercased so that Report.PDF finds the same entry as report.pdf.
			string ext = Path.GetExtension(file).ToLower();
			if( Strings.StartsWith_ext(ext, ".") )
				ext = Strings.Substring_ext(ext, 1, 0);
			XmlDocument cfg = GetFromCache();
			if( cfg == null ) {
				string cfgFile = HttpContext.Current.Server.MapPath(Glob.AppPath + Glob.AdminPath + "/Misc/mimeTypes.config");
				cfg = XmlUtils.LoadXml(cfgFile);
				SaveToCache(cfg);
			}
			XmlNode idNode = cfg.SelectSingleNode(string.Format("//type[@ext=\"{0}\"]/@mime", ext)); 
			// Returned when no type element matches the extension.
			string res = "application/octet-stream";
			if (idNode != null)
				res = idNode.Value;
			return res;
		}

	}
}
