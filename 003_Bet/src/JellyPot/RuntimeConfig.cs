/*
 * Gives access to runtime.config through WebUtils.Configs, and runs its validation and its
 * database start-up.
 */
namespace Bet.JellyPot {
	using System.Xml;
	using GalviRen;
	using Bet.WebUtils;


	/// <summary>
	/// Provadi vsechny prace spojene s manipulaci konfiguracniho souboru runtime.config.
	/// </summary>
	public class RuntimeConfig {
		/// <summary>
		/// Vrati konfiguracni soubor runtime.config.
		/// </summary>
		public static IConfigFile Current {
			get {
				IConfigFile cfg = null ;
				try {
					cfg = WebUtils.Configs.Config(Cfg.Runtime, NotFoundMode.Exception) ;
				}
				catch( ConfigLoadException ex ) {
					CmsModule.VerifyModuleLoad() ;
					throw new CmsException(ex, "Nepodařilo se načíst konfigurační soubor runtime.config. Ex 31") ;
				}
				return cfg ;
			}
		}

		internal static void Verify() {
			RuntimeConfigValidator rvalidator = new RuntimeConfigValidator() ;
			// The release-mode flag goes to the validator, and ManifestErrors is called afterwards
			// on the same instance.
			rvalidator.Verify( Glob.runMode == RunMode.Release ) ;
			rvalidator.ManifestErrors() ;
		}

		internal static void VerifyAgainstSiteConfig() {
			RuntimeConfigValidator rvalidator = new RuntimeConfigValidator() ;
			rvalidator.VerifyAgainstSiteConfig( Glob.runMode == RunMode.Release) ;
			rvalidator.ManifestErrors() ;
		}

		internal static void InicializeDatabase() {
			// The database log file is set only when /Settings/Database/LogFile exists; project
			// initialization runs either way.
			XmlElement xEl = (XmlElement) Current.GetNode("/Settings/Database/LogFile") ;
			if( xEl != null ) {
				Database.Db.logFile = new LogFile(xEl) ;
			}
			Glob.ProjectUtils.InicializeProject( Glob.projectName ) ;
		}
	}
}
