namespace Bet.JellyPot {
	using System.IO;
	using System.Xml;
	using GalviRen;


	/// <summary>
	/// Jména a cesty textových souborů: texty administrace ({AdminPath}/texts/{jazyk administrace}.config)
	/// a texty webu pro každý jazyk (/texts/{jazyk}.config). Registrují se jako konfigurace (ConfigEvents).
	/// </summary>
	public static class TextFile {

		public static string AdminTextFileName {
			get { return "AdminTexts" ; }
		}

		public static string AdminTextFilePath {
			get { return Glob.LocalAppPath + Glob.AdminPath + "/texts/" + Glob.AdminLang + ".config" ; }
		}

		public static string TextFileName(string lang) {
			return "Texts_" + lang ;
		}

		public static string TextFilePath(string lang) {
			return Glob.LocalAppPath + "/texts/" + lang + ".config" ;
		}

		/// <summary>
		/// Načte textový soubor jazyka; chybí-li nebo není-li to XML, vyhodí CmsTextFileException.
		/// </summary>
		public static XmlDocument LoadTextFile(string lang) {
			try {
				return XmlUtils.LoadXml(TextFilePath(lang)) ;
			}
			catch( FileNotFoundException ) {
				throw new CmsTextFileException("Textový soubor *{0}* pro jazyk *{1}* neexistuje.", TextFilePath(lang), lang) ;
			}
			catch( XmlException ex ) {
				throw new CmsTextFileException("Textový soubor *{0}* pro jazyk *{1}* není platné XML: {2}", TextFilePath(lang), lang, ex.Message) ;
			}
		}
	}
}
