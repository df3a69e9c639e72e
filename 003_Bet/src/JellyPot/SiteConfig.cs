namespace Bet.JellyPot {
	using System.Collections.Generic;
	using System.Xml;
	using GalviRen;
	using Bet.WebUtils;


	/// <summary>
	/// Provadi vsechny prace spojene s manipulaci konfiguracniho souboru site.config.
	/// </summary>
	public class SiteConfig {
		/// <summary>
		/// Vraci konfiguracni soubor site.config.
		/// Pokud se porzadovany konfiguracni soubor nepodari nacist, je
		/// vyhozena vyjimka.
		/// </summary>
		public static IConfigFile Current {
			get {
				IConfigFile cfg = null ;
				try {
					cfg = WebUtils.Configs.Config(Cfg.Site, NotFoundMode.Exception) ;
				}
				catch( ConfigLoadException ex ) {
					CmsModule.VerifyModuleLoad() ;
					throw new CmsException(ex, "Nepodařilo se načíst konfigurační soubor site.config. Ex 31") ;
				}
				return cfg ;
			}
		}

		/// <summary>
		/// Verifikuje site.config proti manifestu site.config, manifestu
		/// modulu a pripadne manife manifestu pridavnych modulu.
		/// </summary>
		public static void Verify() {
			SiteConfigValidator svalidator = new SiteConfigValidator() ;
			svalidator.Verify( Glob.runMode == RunMode.Release) ;
			svalidator.ManifestErrors() ;
		}

		/// <summary>
		/// Verifikuje site.config proti manifestu site.config, manifestu modulu
		/// a manifestum definovanym v addins.config.
		/// </summary>
		public static void VerifyAgainstAddInsConfig() {
			SiteConfigValidator svalidator = new SiteConfigValidator() ;
			svalidator.VerifyAgainstAddInsConfig( Glob.runMode == RunMode.Release) ;
			svalidator.ManifestErrors() ;
		}

		/// <summary>
		/// Vrati seznam nazvu vsech promennych
		/// </summary>
		public static string[] GetVariableNames() {
			List<string> retVal = new List<string>() ;
			foreach( XmlElement xEl in Current.GetNodes("/Vars//Var") ) {
				retVal.Add(xEl.Attributes["name"].Value) ;
			}
			return retVal.ToArray() ;
		}

		/// <summary>
		/// Vrati seznam nazvu vsech promennych s kolekci
		/// </summary>
		public static string[] GetCollectionNames() {
			List<string> retVal = new List<string>() ;
			foreach( XmlElement xEl in Current.GetNodes("/Vars//Collection") ) {
				retVal.Add(xEl.Attributes["name"].Value) ;
			}
			return retVal.ToArray() ;
		}

		/// <summary>
		/// Vrati seznam nazvu vsech promennych s galerii
		/// </summary>
		public static string[] GetGalleryNames() {
			List<string> retVal = new List<string>() ;
			foreach( XmlElement xEl in Current.GetNodes("/Vars//FileGallery") ) {
				retVal.Add(xEl.Attributes["name"].Value) ;
			}
			return retVal.ToArray() ;
		}

		/// <summary>
		/// Vrati seznam nazvu vsech promennych s galerii souboru
		/// </summary>
		public static string[] GetFileColNames() {
			List<string> retVal = new List<string>() ;
			foreach( XmlElement xEl in Current.GetNodes("/Vars//FileCollection") ) {
				retVal.Add(xEl.Attributes["name"].Value) ;
			}
			return retVal.ToArray() ;
		}
	}
}
