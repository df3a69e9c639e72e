using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;

namespace Bet.WebUtils
{
    public static class Configs
    {
        private const string _currentThreadSlotName = "InUtils.Configs.ConfigCol";

        private static ConfigCol _current;
        /// <summary>
        /// Navraci pocet absolutni cestu na serveru k aplikaci. Pripadny adresar virtualni aplikace je urcen nevirtualni cestou.
        /// </summary>
        public static string LocalAppPath
        {
            get { return Current.LocalAppPath; }
        }
        /// <summary>
        /// Navraci pocet absolutni cestu na serveru k aplikaci. Pripadny adresar virtualni aplikace je urcen jako adresar svirtualni ceskou.
        /// </summary>
        public static string AppPath
        {
            get { return Current.AppPath; }
        }
        [Obsolete]
        public static string ServerName
        {
            get { return Current.ServerName; }
        }



        /// <summary>
        /// Navraci config nastaveni dle jmena souboru.
        /// Pokud config soubor neni obsazen pak metoda vyhodi vyjimku.
        /// </summary>
        public static IConfigFile Config(Enum name)
        {
            return Current.Config(name);
        }
        /// <summary>
        /// Navraci config nastaveni dle jmena souboru.
        /// Pokud config soubor neni obsazen pak metoda vyhodi vyjimku.
        /// </summary>
        public static IConfigFile Config(String name)
        {
            return Current.Config(name);
        }
        /// <summary>
        /// Navraci config nastaveni dle jmena souboru.
        /// Pokud config soubor neni obsazen a mode je set na 
        /// ThroswException pak metoda vyhodi vyjimku. V ostatnicg pripadech pak vraci null.
        /// </summary>
        public static IConfigFile Config(Enum name, GalviRen.NotFoundMode mode)
        {
            return Current.Config(name, mode);
        }
        /// <summary>
        /// Navraci config nastaveni dle jmena souboru.
        /// Pokud config soubor neni obsazen a mode je set na 
        /// ThroswException pak metoda vyhodi vyjimku. V ostatnicg pripadech pak vraci null.
        /// </summary>
        public static IConfigFile Config(String name, GalviRen.NotFoundMode mode)
        {
            return Current.Config(name, mode);
        }

        /// <summary>
        /// <para>Metoda zaspojena s vizualni souëati proudu spusteni. Událost je vyvolana, kdyz jsou zahajeny opesracea nutne pro prvni pøístup jak proveden do registru, aby pøipravil k nacteni a validaci config souboru.</para>
        /// <para>Jedina event metoda by mela proto pravè volat metodu ConfigInfo.Register a vracet pripadne dodatecne nastaveni (napr. name) do sve vlastni registracni instance ConfigInfo.</para>
        /// <para>Pozn.: Zde je pouze vyvolana udalost. Provedeni veskerych operaci (validace a naèteni) je délákrny cas (nkolik sec)</para>
        /// </summary>
        public static event ConfigEventHandler BeforeLoad;


        /// <summary>
        /// Udalost je volana v prubéhu inicializace registru, kde je jiz kol... inicializovana a plne funkcni.
        /// Typickym pouzitim je pro naplnìní registru náležitos pøi naèitání více config souboru.
        /// </summary>
        public static event ConfigEventHandler AfterLoad;

        /// <summary>
        /// Vrati referenci na ConfigInfo vedle ktere jsou nezavislé vlastni vlastni.App.ConfigFile
        /// </summary>
        /// <param name="name">nazev souboru</param>
        /// <param name="configPath">virtualni cesta k souboru (pocatecni '/' znak nahrazuje aktualni adresar aplikace)</param>
        /// <param name="xsdPath">virtualni xsd validacni souboru (pocatecni '/' znak nahrazuje aktualni adresar aplikace)</param>
        /// <returns>ConfigInfo o daném config souboru</returns>
        public static ConfigInfo GetConfigInfo(Enum name, string configPath, string xsdPath)
        {
            // Paths are joined by plain string concatenation with LocalAppPath. For example,
            // LocalAppPath "C:\App" and "/cfg/app.config" give "C:\App/cfg/app.config". A null
            // xsdPath stays null and is not prefixed.
            xsdPath = xsdPath == null ? null : Configs.LocalAppPath + xsdPath;
            // The Enum value's ToString() is used as the file name, and this overload defaults to
            // Mandatory.
            return Configs.GetConfigInfoAbsolute(name.ToString()
                                                , Configs.LocalAppPath + configPath
                                                , xsdPath
                                                , ConfigFileMode.Mandatory);
        }

        /// <summary>
        /// Vrati referenci na ConfigInfo
        /// </summary>
        /// <param name="name">nazev souboru</param>
        /// <param name="configPath">virtualni cesta k souboru (pocatecni '/' znak nahrazuje aktualni adresar aplikace)</param>
        /// <param name="xsdPath">virtualni xsd validacni souboru (pocatecni '/' znak nahrazuje aktualni adresar aplikace)</param>
        /// <param name="mode">rezim, ktery urcuje, jakym zpusobem se s ConfigFile zachazet</param>
        /// <returns>ConfigInfo o daném config souboru</returns>
        public static ConfigInfo GetConfigInfo(Enum name, string configPath, string xsdPath, ConfigFileMode mode)
        {
            xsdPath = xsdPath == null ? null : Configs.LocalAppPath + xsdPath;
            return Configs.GetConfigInfoAbsolute(name.ToString()
                                                , Configs.LocalAppPath + configPath
                                                , xsdPath
                                                , mode);
        }
        /// <summary>
        /// Vrati referenci na ConfigInfo vedle ktere jsou nezavislé vlastni vlastni.App.ConfigFile
        /// </summary>
        /// <param name="name">nazev souboru</param>
        /// <param name="configPath">virtualni cesta k souboru (pocatecni '/' znak nahrazuje aktualni adresar aplikace)</param>
        /// <param name="xsdPath">virtualni xsd validacni souboru (pocatecni '/' znak nahrazuje aktualni adresar aplikace)</param>
        /// <returns>ConfigInfo o daném config souboru</returns>
        public static ConfigInfo GetConfigInfo(string name, string configPath, string xsdPath)
        {
            xsdPath = xsdPath == null ? null : Configs.LocalAppPath + xsdPath;
            return Configs.GetConfigInfoAbsolute(name
                                                , Configs.LocalAppPath + configPath
                                                , xsdPath
                                                , ConfigFileMode.Mandatory);
        }

        /// <summary>
        /// Vrati referenci na ConfigInfo
        /// </summary>
        /// <param name="name">nazev souboru</param>
        /// <param name="configPath">virtualni cesta k souboru (pocatecni '/' znak nahrazuje aktualni adresar aplikace)</param>
        /// <param name="xsdPath">virtualni xsd validacni souboru (pocatecni '/' znak nahrazuje aktualni adresar aplikace)</param>
        /// <param name="mode">rezim, ktery urcuje, jakym zpusobem se s ConfigFile zachazet</param>
        /// <returns>ConfigInfo o daném config souboru</returns>
        public static ConfigInfo GetConfigInfo(string name, string configPath, string xsdPath, ConfigFileMode mode)
        {
            xsdPath = xsdPath == null ? null : Configs.LocalAppPath + xsdPath;
            return Configs.GetConfigInfoAbsolute(name
                                                , Configs.LocalAppPath + configPath
                                                , xsdPath
                                                , mode);
        }

        /// <summary>
        /// Vrati referenci na ConfigInfo vedle ktere jsou nezavislé vlastni vlastni.App.ConfigFile
        /// </summary>
        /// <param name="name">nazev souboru</param>
        /// <param name="absConfigPath">absolutni cesta k souboru</param>
        /// <param name="absXsdPath">absolutni cesta k xsd validacni souboru</param>
        /// <returns>ConfigInfo o daném config souboru</returns>
        public static ConfigInfo GetConfigInfoAbsolute(Enum name, string absConfigPath, string absXsdPath)
        {
            // Enum overloads use the member name from ToString() as the file name.
            return Configs.GetConfigInfoAbsolute(name.ToString(), absConfigPath, absXsdPath, ConfigFileMode.Mandatory);
        }

        /// <summary>
        /// Vrati referenci na ConfigInfo
        /// </summary>
        /// <param name="name">nazev souboru</param>
        /// <param name="absConfigPath">absolutni cesta k souboru</param>
        /// <param name="absXsdPath">absolutni cesta k xsd validacni souboru</param>
        /// <param name="mode">rezim, ktery urcuje, jakym zpusobem se s ConfigFile zachazet</param>
        /// <returns>ConfigInfo o daném config souboru</returns>
        public static ConfigInfo GetConfigInfoAbsolute(Enum name, string absConfigPath, string absXsdPath, ConfigFileMode mode)
        {
            return Configs.GetConfigInfoAbsolute(name.ToString(), absConfigPath, absXsdPath, mode);
        }

        /// <summary>
        /// Vrati referenci na ConfigInfo vedle ktere jsou nezavislé vlastni vlastni.App.ConfigFile
        /// </summary>
        /// <param name="name">nazev souboru</param>
        /// <param name="absConfigPath">absolutni cesta k souboru</param>
        /// <param name="absXsdPath">absolutni cesta k xsd validacni souboru</param>
        /// <returns>ConfigInfo o daném config souboru</returns>
        public static ConfigInfo GetConfigInfoAbsolute(string name, string absConfigPath, string absXsdPath)
        {
            return Configs.GetConfigInfoAbsolute(name, absConfigPath, absXsdPath, ConfigFileMode.Mandatory);
        }

        /// <summary>
        /// Vrati referenci na ConfigInfo
        /// </summary>
        /// <param name="name">nazev souboru</param>
        /// <param name="absConfigPath">absolutni cesta k souboru</param>
        /// <param name="absXsdPath">absolutni cesta k xsd validacni souboru</param>
        /// <param name="mode">rezim, ktery urcuje, jakym zpusobem se s ConfigFile zachazet</param>
        /// <returns>ConfigInfo o daném config souboru</returns>
        public static ConfigInfo GetConfigInfoAbsolute(string name, string absConfigPath, string absXsdPath, ConfigFileMode mode)
        {
            // Only builds the info; the file is not loaded until it is passed to Register during
            // BeforeLoad or ConfigInfo.AfterLoad.
            ConfigInfo cInfo =  new ConfigInfo(name, absConfigPath, absXsdPath, mode);
            return cInfo;
        }

        private static List<ConfigInfo> _configInfos; // v konfiguraci se definuji, ale musi se samostatne registrovat
        /// <summary>
        /// Pousklirovani se jen v udalosti Configs.BeforeLoad a ConfigInfo.AfterLoad
        /// Pokud je vracen v udalosti ConfigInfo.AfterLoad pak hodnota zmeny vlastnosti v pripade podminky zmeny neni perzistentni.
        /// </summary>
        public static void Register(ConfigInfo cInfo)
        {
            // Register is usable only while Load is running, between creation and clearing of the
            // list.
            if (_configInfos == null)
            {
                throw new ConfigLoadException("\r\nRegistrace config souboru je mozna pouze v ramci udalosti Configs.BeforeLoad a ConfigInfo.AfterLoad. ");
            }
            foreach (ConfigInfo c in _configInfos)
            {
                // Names are compared with the case-sensitive string operator, and any repeat
                // throws. An Enum overload and a string overload that give the same name also
                // collide.
                if (c.name == cInfo.name)
                {
                    throw new ConfigLoadException(
                        "Config soubor {0} je jiz registrovan. Nelze provadet opakovanou registraci tehoz config souboru."
                        , cInfo.name);
                }
            }
            _configInfos.Add(cInfo);
        }

        /// <summary>
        /// Gives the collection for the current context. Inside an HTTP request it is kept per
        /// request in Items and loaded on first use. Elsewhere it is cached in a per-thread data
        /// slot.
        /// </summary>
        private static ConfigCol Current
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    ConfigCol cCol = (ConfigCol)HttpContext.Current.Items["Utils.ConfigCol"];
                    if (cCol == null)
                    {
                        Ensure();
                        cCol = (ConfigCol)HttpContext.Current.Items["Utils.ConfigCol"];
                    }
                    return cCol;
                }
                else // kod volan v ramci objektoveho modelu aplikace
                {
                    // The named slot is one for the whole process, but each thread holds its own
                    // value in it.
                    LocalDataStoreSlot lds = Thread.GetNamedDataSlot(_currentThreadSlotName);
                    ConfigCol cCol = (ConfigCol)Thread.GetData(lds);
                    // A thread copies the shared collection once and keeps it, even after a reload
                    // replaces _current, until EnsureInThread clears the slot.
                    if (cCol == null)
                    {
                        cCol = _current;
                        Thread.SetData(lds, cCol);
                    }
                    return cCol;
                }
            }
            set
            {
                // Writes only to the request items, so an active HttpContext is required;
                // HttpContext.Current is null outside a request.
                HttpContext.Current.Items["Utils.ConfigCol"] = value;
            }
        }

        /// <summary>
        /// Metoda slouzi k inicializaci ve vsech vlaknech krom hlavniho, ktere je dle konvence inicializovano v Global.asax.
        /// Zrusi kolekci ulozenou ve vlakne, takze pri dalsim pristupu je pouzita aktualni kolekce.
        /// </summary>
        public static void EnsureInThread()
        {
            // Clears only this thread's slot. The next access outside a request then reads the
            // current shared collection again.
            Thread.SetData(Thread.GetNamedDataSlot(_currentThreadSlotName), (ConfigCol)null);
        }

        /// <summary>
        /// Metoda je definovana pouze prechodne a nasledne bude nahrazena za EnsureThread
        /// </summary>
        [Obsolete("pouzij metodu EnsureInThread")]
        public static void InicializeThread()
        {
            EnsureInThread();
        }

        /// <summary>
        /// Metoda slouzi k inicializaci ve Vlaknech http a Main inicializuje, zatimco v ostatnich vlaknech hlasi vyjimku. nicializace jsou zkolene. 
        /// Pri zjisteni nejedntnosti na config souborech je volana udalost z teto metody.
        /// </summary>
        public static void Ensure()
        {
            // Fast path without the lock: reuse the loaded collection while it is still current.
            ConfigCol appVar = _current;
            if (appVar != null && appVar.IsActual())
            {
                Current = appVar;
                return;
            }

            // Waits at most 15 seconds for another thread that is loading; past that it throws
            // instead of blocking the request.
            if (Monitor.TryEnter(configLoadLock, TimeSpan.FromSeconds(15)))
            {
                try
                {
                    // Checked again under the lock, because a thread that waited here may find the
                    // collection already reloaded by the holder.
                    if (_current == null || !_current.IsActual())
                    {
                        _current = Load();
                    }
                    // Assigned even when no reload happened, so this request still gets the shared
                    // collection.
                    Current = _current;
                }
                finally
                {
                    Monitor.Exit(configLoadLock);
                }
            }
            else
            {
                throw new ConfigLoadException("\r\nProces sestaveni kolekce nebyl dokoncen v danem casovem limitu 15 sec.");
            }
        }

        private static ConfigCol Load()
        {
            // Published as Current before any event fires, so BeforeLoad and AfterLoad handlers
            // can read files already added to it.
            ConfigCol cVar = ConfigCol.CreateAndRegisterAppVariables();
            Current = cVar;

            // The list exists only for the duration of the load; Register throws whenever it is
            // null, which limits registration to these events.
            _configInfos = new List<ConfigInfo>();
            if (BeforeLoad != null)
            {
                BeforeLoad();
            }
            // Count is read on every pass, so files registered from a ConfigInfo AfterLoad handler
            // are loaded in the same run. A foreach would throw when the list changes. Files load
            // in registration order.
            for (int i = 0; i < _configInfos.Count; i++)
            {
                ConfigInfo cInfo = _configInfos[i];
                ConfigFile cFile = ConfigFile.LoadConfig(cInfo);
                cVar.Add(cInfo.name, cFile);
                // Raised only after the file has been added, so the handler can already find it by
                // name.
                cInfo.RaiseAfterLoadEvent();
            }
            // From here on, Register throws.
            _configInfos = null;

            if (AfterLoad != null)
            {
                // Runs after all registered files are loaded, so the whole collection is available
                // to handlers.
                AfterLoad();
            }

            return cVar;
        }

        private static object configLoadLock = new Object();


        #region Utility metody
        /// <summary>
        /// Pokud doslo k vyjimce v zkolenem configu, pak zobrazi standardni
        /// forma obsahujici veskere informace o dane vyjimce.
        /// </summary>
        /// <returns>true pokud doslo k handleingu</returns>        
        public static bool CatchConfigException()
        {
            // Defaults to status code 500.
            return Configs.CatchConfigException(500);
        }

        /// <summary>
        /// Pokud doslo k vyjimce v zkolenem configu, pak zobrazi standardni
        /// forma obsahujici veskere informace o dane vyjimce.
        /// </summary>
        /// <param name="statusCode">Http status code pre zapisom do response.</param>
        /// <returns>true pokud doslo k handleingu</returns>
        public static bool CatchConfigException(int statusCode)
        {
            bool isHandle = false;
            // Expects an error to be pending, because it reads InnerException of what GetLastError
            // returns.
            Exception ex = HttpContext.Current.Server.GetLastError();
            if (ex is ConfigException)
            {
                ConfigUtils.WriteConfigException((ConfigException)ex, statusCode);
                isHandle = true;
            }
            else if (ex.InnerException != null && ex.InnerException is ConfigException)
            {
                ConfigUtils.WriteConfigException((ConfigException)ex.InnerException, statusCode);
                isHandle = true;
            }
            return isHandle;
        }
        #endregion
    }
}
