using GalviRen;
using Bet.WebUtils;

namespace Bet.AppBase
{
    /// <summary>
    /// Pøístup ke konfiguraènímu souboru app.config
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// Aktuální konfigurace
        /// </summary>
        public static IConfigFile Current
        {
            get
            {
                // ReturnsNull mode gives null when the app config is not in the current
                // collection, so callers must check before use.
                return Configs.Config(Cfg.App, NotFoundMode.ReturnsNull);
            }
        }

        /// <summary>
        /// Metoda, která je volána po naèítání konfiguraèního souboru
        /// </summary>
        /// <param name="v">validátor konfigurace</param>
        public static void AfterLoad(AppConfigValidator v)
        {
            // Verify must run before IsValid is read, since errors are recorded only while
            // verifying.
            v.Verify();
            if (!v.IsValid)
            {
                // Carries every collected message in the exception, not just the first.
                throw new ConfigException(Cfg.App, "Config file app.config is not valid.", v.ErrMsgs);
            }
        }
    }

    /// <summary>
    /// Validátor dat v konfiguraèním souboru
    /// </summary>
    public class AppConfigValidator
    {
        /// <summary>
        /// Chyby pøi validaci
        /// </summary>
        protected ErrCol errs;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public AppConfigValidator()
        {
            errs = new ErrCol();
        }

        /// <summary>
        /// Indikátor že hodnota validní
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Valid only while no error has been recorded; a new validator starts with an
                // empty error collection.
                return ((IACol<ErrMsg>)errs).Count == 0;
            }
        }
        /// <summary>
        /// Texty chyb
        /// </summary>
        public string[] ErrMsgs
        {
            get
            {
                return errs.errMsgs;
            }
        }

        /// <summary>
        /// Provádìní validace
        /// </summary>
        public virtual void Verify()
        {
            // nothing
        }

        private void VerifyPredvolby()
        {
        }

        /// <summary>
        /// Checks that tag name occurs the right number of times in the app config. Zero is an
        /// error only when required; more than one is always an error, with a different message
        /// depending on required. For example, 2 occurrences of an optional tag gives "nejvýše
        /// jednou (počet výskytů: 2)".
        /// </summary>
        private void JedinecnyTag(string name, bool required)
        {
            // Reads through AppConfig.Current, so the app config must already be loaded into the
            // collection this thread or request sees.
            int n = AppConfig.Current.GetNodes(name).Count;
            if (n == 0 & required)
            {
                errs.Add("Chybí povinný tag {0}.", name);
            }
            if (n > 1 & required)
            {
                errs.Add("Tag {0} musí být uveden právě jednou (počet výskytů: {1}).", name, n);
            }
            if (n > 1 & !required)
            {
                errs.Add("Tag {0} musí být uveden nejvýše jednou (počet výskytů: {1}).", name, n);
            }
        }
    }
}
