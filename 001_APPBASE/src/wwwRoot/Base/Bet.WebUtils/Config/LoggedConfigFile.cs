using System;
using System.Xml;
using System.Xml.XPath;
using GalviRen;

namespace Bet.WebUtils
{
    #region LoggedConfigFile

    /// <summary>
    /// <see cref="LoggedConfigFile"/> je implementace rozhraní <see cref="IConfigFile"/>,
    /// která slouží k tomu, aby db¹le zaznamenávala pøístupy rozhraní <see cref="IConfigFile"/>.
    /// Pøi volání metod je pøístup zaznamenán do logu, pøípadnì pøedán callback metodì, 
    /// a následnì je volání pøedáno vnitøní implementaci rozhraní <see cref="IConfigFile"/>.
    /// </summary>
    public class LoggedConfigFile : IConfigFile
    {
        /// <summary>
        /// The wrapped file does all the real work and is used without a null check, so it must not
        /// be null.
        /// </summary>
        private IConfigFile config;
        private LogFile log;
        /// <summary>
        /// Log and callback are each optional; with both null, every call passes straight through.
        /// </summary>
        private EntryDelegate d;

        /// <summary>
        /// The document, data object and SetDataObject pass through without being logged or
        /// reported to the callback.
        /// </summary>
        public XmlDocument configXml
        {
            get { return config.configXml; }
        }
        public object dataObject
        {
            get { return config.dataObject; }
        }
        public void SetDataObject(object prefs)
        {
            config.SetDataObject(prefs);
        }

        /// <summary>
        /// Vytvoøí novou per-issanci <see cref="LoggedConfigFile"/> které je pøedstíráno
        /// jádré chování prostøednictvím pøedané instance rozhraní <see cref="IConfigFile"/> 
        /// respektive jeho implementace. Zároveò jsou pøedluvì zaregistrovány callback metoda,
        /// aby pøi pøíštím volání, které bude mít za následek zavolání nìkteré metody 
        /// z implmenetace <see cref="IConfigFile"/> i tato callback metoda.
        /// </summary>
        /// <param name="config">instance pøedstavující chování <see cref="ConfigFile"/></param>
        /// <param name="d">callback metoda, která bude zavolána pøi pøíštím
        ///  volání více vìcí, poté metoda zavolaná v pøedstupované 
        ///  instancí <see cref="ConfigFile"/>
        /// </param>
        public LoggedConfigFile(IConfigFile config, EntryDelegate d)
            : this(config, null, d)
        {
        }

        /// <summary>
        /// Vytvoøí novou per-issanci <see cref="LoggedConfigFile"/> které je pøedstíráno
        /// jádré chování prostøednictvím pøedané instance rozhraní <see cref="IConfigFile"/> 
        /// respektive jeho implementace. Pøístupy jsou zapisovány do log souboru.
        /// </summary>
        /// <param name="config">instance pøedstavující chování <see cref="ConfigFile"/></param>
        /// <param name="log">Log soubor, kam bude metoda zapisovat</param>
        public LoggedConfigFile(IConfigFile config, LogFile log)
            : this(config, log, null)
        {
        }
        /// <summary>
        /// Vytvoøí novou pøer-issanci <see cref="LoggedConfigFile"/> které je pøedstíráno
        /// jádré chování prostøednictvím pøedané instance rozhraní <see cref="IConfigFile"/> 
        /// respektive jeho implementace. Zároveò jsou pøedluvì zaregistrovány callback metoda,
        /// aby pøi pøíštím volání, které bude mít za následek zavolání nìkteré metody 
        /// z implmenetace <see cref="IConfigFile"/> i tato callback metoda.
        /// </summary>
        /// <param name="config">instance pøedstavující chování <see cref="ConfigFile"/></param>
        /// <param name="log">Log soubor, kam bude metoda zapisovat</param>
        /// <param name="d">callback metoda, která bude zavolána pøi pøíštím
        ///  volání více vìcí, poté metoda zavolaná v pøedstupované 
        ///  instancí <see cref="ConfigFile"/>
        /// </param>
        public LoggedConfigFile(IConfigFile config, LogFile log, EntryDelegate d)
        {
            this.config = config;
            this.log = log;
            this.d = d;
        }

        /// <summary>
        /// Callback metoda, kterou je možné zavolat poté metoda zavolaná v pøedstupované 
        /// instancí <see cref="ConfigFile"/>
        /// </summary>
        /// <param name="entryType">typ metody</param>
        /// <param name="entryPath">argument, kterým je</param>
        public delegate void EntryDelegate(string entryType, string entryPath);

        /// <summary>
        /// <see cref="IConfigFile.GetNode(string)"/>
        /// </summary>
        public XmlNode GetNode(string xPath)
        {
            // The callback runs first, then the log line, and only then the wrapped call. An
            // exception thrown by the callback or the log stops the lookup.
            if (d != null) { d("GetNode", xPath); }
            if (log != null) { log.WriteLine("GetNode: " + xPath); }
            return config.GetNode(xPath);
        }

        /// <summary>
        /// <see cref="IConfigFile.GetNode(string,object[])"/>
        /// </summary>
        public XmlNode GetNode(string xPath, params object[] args)
        {
            // Formats first and goes through the one-argument overload, so the formatted path is
            // reported, and only once. Literal braces in xPath must be doubled, for example "{{"
            // for "{", or String.Format throws FormatException.
            return GetNode(String.Format(xPath, args));
        }

        /// <summary>
        /// <see cref="IConfigFile.GetNodeValue(string)"/>
        /// </summary>
        public string GetNodeValue(string xPath)
        {
            if (d != null) { d("GetNodeValue", xPath); }
            if (log != null) { log.WriteLine("GetNodeValue: " + xPath); }
            return config.GetNodeValue(xPath);
        }

        /// <summary>
        /// <see cref="IConfigFile.GetNodeValue(string,object[])"/>
        /// </summary>
        public string GetNodeValue(string xPath, params object[] args)
        {
            return GetNodeValue(String.Format(xPath, args));
        }

        /// <summary>
        /// <see cref="IConfigFile.GetNodes(string)"/>
        /// </summary>
        public XmlNodeList GetNodes(string xPath)
        {
            if (d != null) { d("GetNodes", xPath); }
            if (log != null) { log.WriteLine("GetNodes: " + xPath); }
            return config.GetNodes(xPath);
        }

        /// <summary>
        /// <see cref="IConfigFile.GetNodes(string,object[])"/>
        /// </summary>
        public XmlNodeList GetNodes(string xPath, params object[] args)
        {
            // Same as GetNode: formatting happens before logging, so the entry shows the final
            // XPath.
            return GetNodes(String.Format(xPath, args));
        }

        /// <summary>
        /// <see cref="IConfigFile.IsNodeExists(string)"/>
        /// </summary>
        public bool IsNodeExists(string xPath)
        {
            if (d != null) { d("IsNodeExists", xPath); }
            if (log != null) { log.WriteLine("IsNodeExists: " + xPath); }
            return config.IsNodeExists(xPath);
        }

        /// <summary>
        /// <see cref="IConfigFile.IsNodeExists(string,object[])"/>
        /// </summary>
        public bool IsNodeExists(string xPath, params object[] args)
        {
            return IsNodeExists(String.Format(xPath, args));
        }
    }

    #endregion

    #region CustomConfigFile

    /// <summary>
    /// <see cref="CustomConfigFile"/> je implementace rozhraní <see cref="IConfigFile"/>,
    /// která reprezentuje takový config soubor, který neni z naseho rozhrani registrovan, 
    /// ale je k dispozici jako <see cref="XmlDocument"/>. 
    /// Instanci te tridy je mozne vytvorit i prazdnou, analogicky ke GetEmpty
    /// v <see cref="ConfigFile"/>.
    /// </summary>
    public class CustomConfigFile : IConfigFile
    {
        private XmlDocument _config;
        public XmlDocument configXml
        {
            get { return _config; }
        }

        /// <summary>
        /// Stays null until SetDataObject is called.
        /// </summary>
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

        /// <summary>
        /// Protected so instances come only from Create, GetEmpty or a subclass.
        /// </summary>
        protected CustomConfigFile() { }

        /// <param name="x"><see cref="XmlDocument"/> reprezentujici config soubor</param>
        /// <returns>novou pre-instanci <see cref="CustomConfigFile"/> priporavenou s <paramref name="x"/></returns>
        public static CustomConfigFile Create(XmlDocument x)
        {
            CustomConfigFile cConfig = new CustomConfigFile();
            // Keeps a reference to the caller's document, so later changes to it are seen through
            // this instance. A null document is accepted as is.
            cConfig._config = x;
            return cConfig;
        }

        public static CustomConfigFile GetEmpty()
        {
            CustomConfigFile cConfig = new CustomConfigFile();
            // Each call gets its own new document, so changing one empty instance does not affect
            // another.
            cConfig._config = new XmlDocument();
            // The document has a single empty root element in its own namespace and no other
            // content.
            cConfig._config.LoadXml("<Config xmlns=\"urn:Bet:ns:NoConfig\" />");
            return cConfig;
        }

        #region Xml Utils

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
        /// Metoda vrati kolekci uzlu dle zadaneho xPath.
        /// Dovoluje formatovani dotazu, dle parametru v objektu args.
        /// </summary>
        /// <param name="xPath">formatovany Xpath retezec</param>
        /// <param name="args">objekty pouzite do formatovaneho retezce</param> 
        /// <returns>kolekce uzlu</returns>
        public XmlNodeList GetNodes(string xPath, params object[] args)
        {
            // Literal braces in xPath must be doubled when args are given, for example "{{" for
            // "{"; otherwise String.Format throws FormatException.
            return ConfigUtils.GetNodes(_config, String.Format(xPath, args));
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
        /// Metoda vrati hodnotu uzlu dle zadaneho xPath. 
        /// </summary>
        /// <param name="xPath">Xpath retezec</param>
        /// <returns>hodnota uzlu</returns>
        public String GetNodeValue(string xPath)
        {
            return ConfigUtils.GetNodeValue(_config, xPath);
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
        /// Metoda vrati jestli uzel dle zadaneho xPath exustuje.
        /// </summary>
        /// <param name="xPath">Xpath retezec</param>
        /// <returns>true pokud xml uzel existuje</returns>
        public bool IsNodeExists(string xPath)
        {
            return ConfigUtils.IsNodeExists(_config, xPath);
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

        #endregion
     }
    #endregion
}
