/*
 * Builds the config registration chain. Each config is registered with an AfterLoad handler that
 * verifies it and registers the configs that depend on it. Runtime.config leads to the admin
 * texts, which lead to site.config and addIns.config. Site.config in turn leads to the
 * per-language text files and pagemap.config. AfterConfigsLoad is called separately by CmsModule
 * to start the database, clear the cache and start the timers.
 */
using System.Web;
using System.IO;

using GalviRen;
using Bet.WebUtils;

using Bet.AppBase;

namespace Bet.JellyPot {
	internal class ConfigEvents {

		protected ConfigEvents() {}

		// Provede vyčištění cache, zaregistruje nové configy.
		internal static void BeforeConfigsLoad()
		{
			// The cache is cleared before any config is registered.
			CacheManager.ClearCache();

			string rscName = HttpContext.Current.Server.MapPath(Glob.AppPath + "/admin/xsd/runtime.xsd");
			ConfigInfo ri;
			// If the schema is at the default admin location, it is passed to registration.
			// Otherwise VerifyRuntime runs after load and looks under Glob.AdminPath; it is
			// subscribed first, so it validates before the chain continues.
			if (File.Exists(rscName)) {
				// Registrace hlavní konfigurace (z disku), read-only
				// Pokud je k dispozici xsd, provede se kontrola spravnosti configu.
				ri = Configs.GetConfigInfoAbsolute(Cfg.Runtime, Glob.LocalAppPath + "/runtime.config", rscName, ConfigFileMode.ReadOnly);
				ri.AfterLoad += AfterRuntimeConfigLoadA;
			}
			else {
				// Registrace hlavní konfigurace (z disku), read-only
				// Schéma se hledá podle nastavené cesty administrace.
				ri = Configs.GetConfigInfoAbsolute(Cfg.Runtime, Glob.LocalAppPath + "/runtime.config", null, ConfigFileMode.ReadOnly);
				ri.AfterLoad += VerifyRuntime;
				ri.AfterLoad += AfterRuntimeConfigLoadA;
			}
			ri.Register();

		}

		protected static void VerifyRuntime()
		{
			string xsdName = HttpContext.Current.Server.MapPath(Glob.AppPath + Glob.AdminPath + "/xsd/runtime.xsd");
			if (!File.Exists(xsdName)) {
				// A missing schema becomes a runtime ConfigException; the message points to the
				// rootPath and adminPath settings.
				string msg = string.Format(@"
Nelze nalézt schéma pro runtime.config (soubor {0}).
Pokud používáte vlastní nastavení cest pomocí rootPath nebo adminPath, pak se ujistěte, 
že jsou tyto atributy správně zadány.", xsdName);
				throw new ConfigException(Cfg.Runtime, msg);
			}
			try {
				XmlUtils.Valide(Glob.LocalAppPath + "/runtime.config", xsdName);
			}
			catch(XmlNotValidException ex) {
				// Schema validation errors are rethrown as a ConfigException that keeps the
				// individual error list.
				throw new ConfigException(Cfg.Runtime, ex.Message, ex.errors);
			}
		}

		// Registrace patřící k runtime.config.
		protected static void AfterRuntimeConfigLoadA()
		{
			// Registrace konfigurace administračních textů
			ConfigInfo ri = Configs.GetConfigInfoAbsolute(
				TextFile.AdminTextFileName, TextFile.AdminTextFilePath, null, ConfigFileMode.ReadOnly);
			ri.AfterLoad += AfterRuntimeConfigLoadB;
			ri.Register();
		}

		protected static void AfterRuntimeConfigLoadB()
		{
			// Runtime verification and registration setup both happen before site.config is
			// registered.
			RuntimeConfig.Verify();

			Glob.ProjectUtils.InicializeRegistrations();

			string rscName = HttpContext.Current.Server.MapPath(Glob.AppPath + Glob.AdminPath + "/xsd/site.xsd");
			// Registrac site.config
			ConfigInfo si = Configs.GetConfigInfoAbsolute(Cfg.Site, Glob.LocalAppPath + "/site.config",
				rscName, ConfigFileMode.ReadOnly);
			// AfterAddInsConfigLoad checks against site.config, so site.config is registered
			// first.
			si.AfterLoad += AfterSiteConfigLoad;
			si.Register();

			// Registrac addins.config
			ConfigInfo ai = Configs.GetConfigInfoAbsolute(Cfg.AddIns, Glob.LocalAppPath + "/addIns.config",
				null, ConfigFileMode.ReadWrite);
			// Unlike runtime.config and site.config, addIns.config and pagemap.config are
			// registered read-write.
			ai.AfterLoad += AfterAddInsConfigLoad;
			ai.Register();
		}

		protected static void AfterSiteConfigLoad()
		{
			SiteConfig.Verify();

			// Registrace textových konfigurací (v závislosti na jazycích)
			foreach (LangDefinition ld in LangUtils.GetLangDefinitions()) {
				// One text file is registered for each language definition; this follows
				// SiteConfig.Verify.
				var ri = Configs.GetConfigInfoAbsolute(TextFile.TextFileName(ld.name), 
					TextFile.TextFilePath(ld.name), null, ConfigFileMode.ReadOnly);
				ri.Register();
			}
			
			// Runtime.config is cross-checked against site.config only once both are loaded.
			RuntimeConfig.VerifyAgainstSiteConfig();

			// Registrace pagemap.config
			string rscName = HttpContext.Current.Server.MapPath(Glob.AppPath + Glob.AdminPath + "/xsd/pagemap.xsd");
			ConfigInfo pi = Configs.GetConfigInfoAbsolute(Cfg.PageMap, Glob.LocalAppPath + "/pagemap.config",
				rscName, ConfigFileMode.ReadWrite);
			pi.AfterLoad += AfterPageMapConfigLoad;
			pi.Register();
		}

		protected static void AfterPageMapConfigLoad()
		{
			PageMapConfig.Verify();
		}

		protected static void AfterAddInsConfigLoad()
		{
			AddInsConfig.Verify();
			// je tu kontrola site.config a tak se vola az po nem
			SiteConfig.VerifyAgainstAddInsConfig();
		}

		internal static void AfterConfigsLoad()
		{
			// The database is initialised first, then the cache is cleared and the timers start.
			RuntimeConfig.InicializeDatabase();

			CacheUtils.ClearCache();

			Timers.Inicialize();
		}
	}
}
