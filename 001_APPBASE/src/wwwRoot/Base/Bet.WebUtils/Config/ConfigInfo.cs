namespace Bet.WebUtils
{
    #region ConfigInfo + ConfigFileMode delegates

    #endregion

    #region ConfigInfo

    /// <summary>
    /// Definuje takove vlastnosti config souboru jako jsou cesty a udalosti. 
    /// </summary>
    public class ConfigInfo
    {
        private string _nameS;
        private string _configPath;
        private string _xsdPath;
        private ConfigFileMode _mode;

        /// <summary>
        /// Událost je volána vždy tehdy, když je kolekce načtena a validována.
        /// </summary>
        public event ConfigEventHandler AfterLoad;

        internal void RaiseAfterLoadEvent()
        {
            if(AfterLoad != null)
            {
                AfterLoad();
            }
        }

        #region Propeties

        /// <summary>
        /// cesta ke konfiguraènímu souboru
        /// </summary>
        public string configPath
        {
            get { return _configPath; }
        }
        /// <summary>
        /// cesta ke XSD souboru
        /// </summary>
        public string xsdPath
        {
            get { return _xsdPath; }
        }
        /// <summary>
        /// Navrací rezim iniciacni, ktery urcuje, jakym zpusobem se s ConfigFile zachazet
        /// </summary>
        public ConfigFileMode mode
        {
            get { return _mode; }
        }
        /// <summary>
        /// jméno souboru
        /// </summary>
        public string name
        {
            get { return _nameS; }
        }
        #endregion

        internal ConfigInfo(string name, string configPath, string xsdPath, ConfigFileMode mode)
        {
            _nameS = name;
            _configPath = configPath;
            _xsdPath = xsdPath;
            _mode = mode;
        }

        /// <summary>
        /// Pokud ConfigInfo je inicializováno v udáalosti Configs.BeforeLoad pak zaregistruje danou instanci v kolekci Configs. V pøípadì pokud je inicializováno v ConfigInfo.AfterLoad pak jakákoliv hodnota v pøípadì podmínky zmìny config souboru není perzistentní.
        /// </summary>
        public void Register()
        {
            Configs.Register(this);
        }
    }
    #endregion
}
