using System;
using System.Xml;
using System.IO;
using GalviRen;

namespace Bet.WebUtils
{
    public class ConfigFile : IConfigFile
    {
        private string _path;

        private DateTime _date; // datum posledni zmeny
        private long _size;
        
        /// <summary>
        /// Flag signalizujici, zda byl config nacten nejakym defaultnim (prazdnym) 
        /// procesem (ne ze serveru).
        /// </summary>
        private bool _isGenerated;

        /// <summary>
        /// Iniciacni rezim, ktery urcuje, s cim se dal pracovat 
        /// pri nacitani souboru.
        /// </summary>
        private ConfigFileMode _mode;

        private XmlDocument _config;
        public XmlDocument configXml
        {
            get { return _config; }
        }

        private object _dataObject;
        public object dataObject
        {
            get { return _dataObject; }
        }

        /// <summary>
        /// Metoda pro nastavovani objektu, ktery zasdtresuje
        /// data z daneho confi file.
        /// </summary>
        /// <param name="prefs">objekt s daty</param>
        public void SetDataObject(object prefs)
        {
            _dataObject = prefs;
        }

        private ConfigFile() {}

        private static ConfigFile GetEmpty(ConfigInfo cInfo)
        {
            ConfigFile config = new ConfigFile();
            config._config = new XmlDocument();
            config._config.LoadXml("<Config xmlns=\"urn:Bet:ns:NoConfig\" />");
            config._path = cInfo.configPath;
            config._date = DateTime.Now;
            config._size = 0;
            config._isGenerated = true;
            config._mode = cInfo.mode;
            return config;
        }

        /// <summary>
        /// Metoda overujici, zda byl od posledniho nacteni externi soubor pozmenen.
        /// </summary>
        /// <returns>
        /// false pokud doslo ke zmene
        /// </returns>
        internal bool IsActual()
        {
            bool isActual = false;

            if (_mode == ConfigFileMode.NoLoad)
            {
                isActual = true;
            }
            else if (_mode == ConfigFileMode.Mandatory)
            {
                FileInfo fi = new FileInfo(_path);
                isActual = fi.Exists
                    && fi.LastWriteTime == _date
                    && fi.Length == _size;
            }
            else if (_mode == ConfigFileMode.Optional)
            {
                FileInfo fi = new FileInfo(_path);
                if (_isGenerated && !fi.Exists)
                {
                    isActual = true;
                }
                else if (_isGenerated && fi.Exists)
                {
                    isActual = false;
                }
                else if (!_isGenerated && !fi.Exists)
                {
                    isActual = false;
                }
                else if (!_isGenerated && fi.Exists)
                {
                    isActual = fi.LastWriteTime == _date && fi.Length == _size;
                }
            }
            else
            {
                isActual = false;
            }

            return isActual;
        }

        internal static ConfigFile LoadConfig(ConfigInfo cInfo)
        {
            ConfigFile config = null;

            try
            {
                config = LoadConfigInner(cInfo);
            }
            catch (XmlException ex)
            {
                string msg = String.Format("Config file {0} if not valid XML file.", cInfo.configPath);
                throw new ConfigException(cInfo.name, msg, new string[] { ex.Message });
            }
            catch (XmlNotValidException ex)
            {
                string msg = String.Format("Config file {0} if not valid by its scheme {1}.", cInfo.configPath, cInfo.xsdPath);
                throw new ConfigException(cInfo.name, msg, ex.errors);
            }
            catch (FileNotFoundException ex)
            {
                string msg = String.Format("Config file {0} was not loaded.", cInfo.name);
                throw new ConfigException(cInfo.name, msg, new string[] { ex.Message });
            }
            return config;
        }

        private static ConfigFile LoadConfigInner(ConfigInfo cInfo)
        {
            ConfigFile config = null;

            // pokud neni vyzadano nahraz config soubor
            if (cInfo.mode == ConfigFileMode.NoLoad)
            {
                return GetEmpty(cInfo);
            }

            FileInfo fi = new FileInfo(cInfo.configPath);
            if (fi.Exists)
            {
                config = new ConfigFile();
                if (cInfo.xsdPath != null)
                {
                    config._config = XmlUtils.Valide(cInfo.configPath, cInfo.xsdPath);
                }
                else
                {
                    config._config = XmlUtils.LoadXml(cInfo.configPath);
                }

                config._path = cInfo.configPath;
                config._date = fi.LastWriteTime;
                config._size = fi.Length;
                config._isGenerated = false;
                config._mode = cInfo.mode;

                return config;
            }
            else if (cInfo.mode == ConfigFileMode.Optional)
            {
                return GetEmpty(cInfo);
            }
            else
            {
                XmlDocument x = XmlUtils.LoadXml(cInfo.configPath); // vyhodi vyjimku, ze soubor nebyl nacten

                // sem se kod nikdy nedostane
                return null;
            }
        }

        /// <summary>
        /// Pro pripady, kdy je pozadovano pracovat s takovym config souborem,
        /// ktery neni z naseho rozhrani registrovan, ale je k dispozici jako <see cref="XmlDocument"/>.
        /// </summary>
        /// <param name="x">
        /// xml <see cref="XmlDocument"/> reprezentujici config soubor
        /// </param>
        /// <returns>
        /// implementace rozhrani <see cref="IConfigFile"/>.
        /// </returns>
        public static IConfigFile CreateCustom(XmlDocument x)
        {
            return CustomConfigFile.Create(x);
        }

        #region Xml Utils

        /// <summary>
        /// Metoda vrati kolekci uzlu dle zadaneho xPath.
        /// Dovoluje formatovani dotazu, dle parametru v objektu args.
        /// </summary>
        /// <param name="xPath">formatovany Xpath retezec</param>
        /// <param name="args">objekty pouzite do formatovaneho retezce</param> 
        /// <returns>kolekce uzlu</returns>
        public XmlNodeList GetNodes(string xPath, params object[] args)
        {
            return ConfigUtils.GetNodes(_config, String.Format(xPath, args));
        }

        /// <summary>
        /// Metoda vrati kolekci uzlu dle zadaneho xPath.
        /// </summary>
        /// <param name="xPath">Xpath retezec</param>
        /// <returns>kolekce uzlu</returns>
        public XmlNodeList GetNodes(string xPath)
        {
            return ConfigUtils.GetNodes(_config, xPath);
        }

        /// <summary>
        /// Metoda vrati uzel dle zadaneho xPath.
        /// Dovoluje formatovani dotazu, dle parametru v objektu args.
        /// </summary>
        /// <param name="xPath">formatovany Xpath retezec</param>
        /// <param name="args">objekty pouzite do formatovaneho retezce</param> 
        /// <returns>Xml uzel</returns>
        public XmlNode GetNode(string xPath, params object[] args)
        {
            return ConfigUtils.GetNode(_config, String.Format(xPath, args));
        }

        /// <summary>
        /// Metoda vrati uzel dle zadaneho xPath. 
        /// </summary>
        /// <param name="xPath">Xpath retezec</param>
        /// <returns>Xml uzel</returns>
        public XmlNode GetNode(string xPath)
        {
            return ConfigUtils.GetNode(_config, xPath);
        }

        /// <summary>
        /// Metoda vrati hodnotu uzlu dle zadaneho xPath.
        /// Dovoluje formatovani dotazu, dle parametru v objektu args.
        /// </summary>
        /// <param name="xPath">formatovany Xpath retezec</param>
        /// <param name="args">objekty pouzite do formatovaneho retezce</param> 
        /// <returns>hodnota uzlu</returns>
        public String GetNodeValue(string xPath, params object[] args)
        {
            return ConfigUtils.GetNodeValue(_config, String.Format(xPath, args));
        }

        /// <summary>
        /// Metoda vrati hodnotu uzlu dle zadaneho xPath. 
        /// </summary>
        /// <param name="xPath">Xpath retezec</param>
        /// <returns>hodnota uzlu</returns>
        public String GetNodeValue(string xPath)
        {
            return ConfigUtils.GetNodeValue(_config, xPath);
        }
        
        /// <summary>
        /// Metoda vrati jestli uzel dle zadaneho xPath exustuje.
        /// Dovoluje formatovani dotazu, dle parametru v objektu args.
        /// </summary>
        /// <param name="xPath">formatovany Xpath retezec</param>
        /// <param name="args">objekty pouzite do formatovaneho retezce</param> 
        /// <returns>true pokud xml uzel existuje</returns>
        public bool IsNodeExists(string xPath, params object[] args)
        {
            return ConfigUtils.IsNodeExists(_config, String.Format(xPath, args));
        }

        /// <summary>
        /// Metoda vrati jestli uzel dle zadaneho xPath exustuje.
        /// </summary>
        /// <param name="xPath">Xpath retezec</param>
        /// <returns>true pokud xml uzel existuje</returns>
        public bool IsNodeExists(string xPath)
        {
            return ConfigUtils.IsNodeExists(_config, xPath);
        }
        #endregion
    }
}
