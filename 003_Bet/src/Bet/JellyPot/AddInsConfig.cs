using Bet.WebUtils;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot {
	// Statické pomocné funkce umožňující přístup ke konfiguračnímu souboru addins.config.
	public class AddInsConfig {

		public static IConfigFile Current {
			get { return Configs.Config(Cfg.AddIns); }
		}

		public static void Verify()
		{
			var v = new AddInsConfigValidator();
			// In release runs, checks of files on disk are only logged, not thrown.
			v.Verify(Glob.runMode == RunMode.Release);
			v.ManifestErrors();
		}
	}
}
