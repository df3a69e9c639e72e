using System;
using System.Collections.Generic;
using System.Web;
using GalviRen;

namespace Bet.WebUtils
{
    /// <summary>
    /// Vychozi definice serveru spolecne pro vsechny web stranky.
    /// </summary>    
    internal class ConfigCol
    {
        private string _appPath;
        private string _serverName;
        private string _localAppPath;

        private Dictionary<string, ConfigFile> _configs;
        private TimeSpan _checkInterval;
        private DateTime _lastCheck;

        /// <summary>
        /// Absolutò cesta k aplikaci. Obsahuje i pøípadný adresáø virtualniho adresare
        /// </summary>
        internal string LocalAppPath
        {
            get { return _localAppPath; }
        }
        /// <summary>
        /// Virtualni adresar aplikace. Slouzi pro pouziti v ramci URL.
        /// Pokud by aplikace byla na ROOT pak se jedna o retezec "".
        /// </summary>
        internal string AppPath
        {
            get { return _appPath; }
        }
        /// <summary>
        /// Jmeno serveru (vèetnì http).
        /// </summary>

        internal string ServerName
        {
            get { return _serverName; }
        }

        internal bool IsActual()
        {
            if (_checkInterval != TimeSpan.Zero && DateTime.Now - _lastCheck < _checkInterval)
            {
                return true;
            }
            foreach (string cKey in _configs.Keys)
            {
                if (!_configs[cKey].IsActual())
                {
                    return false;
                }
            }
            _lastCheck = DateTime.Now;
            return true;
        }

        /// <summary>
        /// Vrátí config nastavení dle jména souboru.
        /// V pøípadì, že daný soubor není obsažen vyhodí výjimku.
        /// </summary>
        internal ConfigFile Config(Enum name)
        {
            return Config(name.ToString(), NotFoundMode.ThrowsExcpetion);
        }
        /// <summary>
        /// Vrátí config nastavení dle jména souboru.
        /// V pøípadì, že daný soubor není obsažen vyhodí výjimku.
        /// </summary>
        internal ConfigFile Config(String name)
        {
            return Config(name, NotFoundMode.ThrowsExcpetion);
        }
        /// <summary>
        /// Vrátí config nastavení dle jména souboru.
        /// V pøípadì, že daný soubor není obsažen a mode je set na 
        /// ThrowsException pak vyhodí výjimku. V ostatních pøípadech pak vrací null.
        /// </summary>
        internal ConfigFile Config(Enum name, NotFoundMode mode)
        {
            return Config(name.ToString(), mode);
        }
        /// <summary>
        /// Vrátí config nastavení dle jména souboru.
        /// V pøípadì, že daný soubor není obsažen a mode je set na 
        /// ThrowsException pak vyhodí výjimku. V ostatních pøípadech pak vrací null.
        /// </summary>
        internal ConfigFile Config(string name, NotFoundMode mode)
        {
            if (!_configs.ContainsKey(name))
            {
                if (mode == NotFoundMode.ThrowsExcpetion)
                {
                    throw new ConfigLoadException("Config soubor *{0}* není v kolekci obsažen.", name);
                }
                else
                {
                    return null;
                }
            }
            return _configs[name];
        }

        internal void Add(string name, ConfigFile cFile)
        {
            if (_configs.ContainsKey(name))
            {
                throw new ArgumentException(String.Format("Config soubor se jménem {0} je již v kolekci obsažen.", name), "name");
            }
            _configs[name] = cFile;
        }


        protected ConfigCol()
        {
            _configs = new Dictionary<string, ConfigFile>();
            _localAppPath = HttpContext.Current.Server.MapPath(HttpContext.Current.Request.ApplicationPath);
            if(_localAppPath.EndsWith_ext("/"))
            {
                _localAppPath = _localAppPath.Substring(0, _localAppPath.Length - 1);
            }
            _appPath = "";
            if (HttpContext.Current.Request.ApplicationPath != "/")
            {
                _appPath = HttpContext.Current.Request.ApplicationPath.ToLower();
            }
            _serverName = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority);
            _checkInterval = TimeSpan.Zero;
        }
        /// <summary>
        /// Navrati instanci konfiguraceho slovniku.
        /// </summary>
        internal static ConfigCol CreateAndRegisterAppVariables()
        {
            ConfigCol cVar = new ConfigCol();
            return cVar;
        }

    }

    /// <summary>
    /// Reprezentuje config chybu
    /// </summary>
    public class ConfigException : Exception
    {
        private string _configNameS;
        /// <summary>
        /// Nazev config souboru
        /// </summary>
        public string configName
        {
            get { return _configNameS; }
        }

        private string[] _errs;
        /// <summary>
        /// Jednotlive chyby
        /// </summary>
        public string[] errors
        {
            get { return _errs; }
        }

        /// <summary>
        /// Config exception
        /// </summary>
        /// <param name="configName">Nazev config souboru</param>
        /// <param name="msg">zprava</param>
        /// <param name="errors">jednotlive chyby</param>
        public ConfigException(Enum configName, string msg, string[] errors)
            : base(msg)
        {
            this._configNameS = configName.ToString();
            this._errs = errors;
        }

        /// <summary>
        /// Config exception bez jednotlivych chyb
        /// </summary>
        /// <param name="configName">Nazev config souboru</param>
        /// <param name="msg">zprava</param>
        public ConfigException(Enum configName, string msg)
            : this(configName, msg, new string[0])
        {
        }

        /// <summary>
        /// Config exception
        /// </summary>
        /// <param name="configName">Nazev config souboru</param>
        /// <param name="msg">zprava</param>
        /// <param name="errors">jednotlive chyby</param>
        public ConfigException(string configName, string msg, string[] errors)
            : base(msg)
        {
            this._configNameS = configName;
            this._errs = errors;
        }
    }

    /// <summary>
    /// Reprezentuje chybu pri handlingu pri naèitání configu
    /// </summary>
    public class ConfigLoadException : Exception
    {
        public ConfigLoadException() : base() { }

        public ConfigLoadException(string msg) : base(msg) { }      
  
        public ConfigLoadException(string msg,  params object[] args) : base(string.Format(msg,args)) { }
    }
}
