namespace Bet.JellyPot {
	using System.Xml;
	using GalviRen;
	using Bet.WebUtils;


	/// <summary>
	/// Texty webu (podle jazyka) a administrace z textových souborů (TextFile). Cesta textu je cesta elementů
	/// pod kořenem souboru, např. "Registrations/BadKey1".
	/// </summary>
	public static class TextUtils {

		/// <summary>
		/// Uzel textu v textovém souboru jazyka; null, když neexistuje.
		/// </summary>
		public static XmlNode GetNode(Language lang, string xPath) {
			IConfigFile cfg = Configs.Config(TextFile.TextFileName(lang.name), NotFoundMode.ReturnNull) ;
			return cfg == null ? null : cfg.GetNode("/" + xPath.TrimStart('/')) ;
		}

		/// <summary>
		/// Text v jazyce lang; null, když neexistuje.
		/// </summary>
		public static string GetText(Language lang, string xPath) {
			return Value(GetNode(lang, xPath)) ;
		}

		/// <summary>
		/// Text administrace; chybí-li, vrací cestu textu.
		/// </summary>
		public static string GetAdminText(string xPath) {
			XmlNode n = Configs.Config(TextFile.AdminTextFileName).GetNode("/" + xPath.TrimStart('/')) ;
			return Value(n) ?? xPath ;
		}

		static string Value(XmlNode n) {
			if( n == null ) return null ;
			return n is XmlElement ? n.InnerXml : n.Value ;
		}
	}
}
