namespace Bet.JellyPot {
	using System.IO;
	using System.Xml;
	using GalviRen;


	/// <summary>
	/// Kontrola textových souborů (nástroje administrace).
	/// </summary>
	public static class TextFileValidation {

		/// <summary>
		/// Textové soubory jazyků webu: chybějící soubor nebo neplatné XML je chyba,
		/// text souboru výchozího jazyka, který v souboru jiného jazyka chybí, je varování.
		/// </summary>
		public static ErrCol CheckTextFiles() {
			ErrCol errs = new ErrCol() ;
			string defaultLang = LangUtils.DefaultLang.name ;
			XmlDocument defaultDoc = Load(defaultLang, errs) ;
			foreach( LangDefinition lang in LangUtils.GetLangDefinitions() ) {
				if( lang.name == defaultLang ) continue ;
				XmlDocument doc = Load(lang.name, errs) ;
				if( defaultDoc != null && doc != null )
					CompareTexts(defaultDoc.DocumentElement, "", doc, lang.name + ".config", errs) ;
			}
			return errs ;
		}

		/// <summary>
		/// Soubor textů administrace (TextFile.AdminTextFilePath): chybějící soubor nebo neplatné XML je chyba.
		/// </summary>
		public static ErrCol CheckAdminTextFiles() {
			ErrCol errs = new ErrCol() ;
			try {
				XmlUtils.LoadXml(TextFile.AdminTextFilePath) ;
			}
			catch( FileNotFoundException ) {
				errs.Add(ErrType.Error, "Textový soubor administrace *{0}* neexistuje.", TextFile.AdminTextFilePath) ;
			}
			catch( XmlException ex ) {
				errs.Add(ErrType.Error, "Textový soubor administrace *{0}* není platné XML: {1}", TextFile.AdminTextFilePath, ex.Message) ;
			}
			return errs ;
		}

		static XmlDocument Load(string lang, ErrCol errs) {
			try {
				return TextFile.LoadTextFile(lang) ;
			}
			catch( CmsTextFileException ex ) {
				errs.Add(ErrType.Error, ex.Message) ;
				return null ;
			}
		}

		/// <summary>
		/// Hledá texty elementu e (a jeho podřízených) v souboru doc; chybějící zapíše jako varování.
		/// </summary>
		static void CompareTexts(XmlElement e, string path, XmlDocument doc, string fileName, ErrCol errs) {
			path += "/" + e.Name ;
			if( IsText(e) ) {
				if( doc.SelectSingleNode(path) == null )
					errs.Add(ErrType.Warning, "V souboru {0} chybí text *{1}*.", fileName, path) ;
				return ;
			}
			foreach( XmlNode n in e.ChildNodes )
				if( n is XmlElement ) CompareTexts((XmlElement)n, path, doc, fileName, errs) ;
		}

		/// <summary>
		/// Text je element bez podřízených elementů nebo s vlastním textem (ten může obsahovat HTML značky).
		/// </summary>
		static bool IsText(XmlElement e) {
			bool hasElements = false ;
			foreach( XmlNode n in e.ChildNodes ) {
				if( n is XmlElement ) hasElements = true ;
				else if( (n is XmlText || n is XmlCDataSection) && n.Value.Trim() != "" ) return true ;
			}
			return !hasElements ;
		}
	}
}
