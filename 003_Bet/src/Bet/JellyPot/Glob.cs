/*
 * Central static source of application settings: most properties read one attribute of
 * RuntimeConfig or SiteConfig on every call, with no caching here, and fall back through related
 * attributes to hard-coded defaults, and the local-path properties finish with
 * IoPathUtils.CalcFullLocalPath. The nested ProjectUtils handles server registrations, and
 * InicializeRegistrations must fill _regServers before VerifyRequest, TargetRegistration or
 * RedirectIfNeeded run, because each iterates that array. VerifyRequest picks the registration for
 * the request host, and RedirectIfNeeded may answer with a 301 toward another server, HTTPS or a
 * default path. CurrentRequest finds the per-request RequestInfo in HttpContext.Items or, with no
 * context, in a named thread data slot, and Lang and User read through it.
 */
using System;
using System.Web;
using GalviRen;
using Bet.WebUtils;
using BetAppBase_ = Bet.AppBase;
using System.IO;
using System.Xml;

namespace Bet.JellyPot
{
	///<summary>
	///Slouzi jako zakladni zdroj informaci o aplikaci
	///</summary>
	public class Glob
	{
                #region INTERNAL
                /// <summary>
                /// Set to 0 by ProjectUtils.InicializeProject and exposed through ProjectID; no
                /// other code in this class assigns it.
                /// </summary>
                protected static int _projectID;
                /// <summary>
                /// Filled by ProjectUtils.InicializeRegistrations and null until then;
                /// VerifyRequest and TargetRegistration iterate it with foreach, which throws on a
                /// null array, so that call must come first.
                /// </summary>
                protected static RegKeyL[] _regServers;
                #endregion

                public static string LocalAppPath
                {
                    get
                    {
                        // Reads from the AppBase Glob.Current instance rather than from this
                        // class's configuration.
                        return BetAppBase_.Glob.Current.LocalAppPath;
                    }
                }

		public static string AppPath 
		{ 
			get 
			{
				// Inside a web request the virtual root comes from the request; without an
				// HttpContext it falls back to WebUtils.Configs.AppPath.
				if (HttpContext.Current != null)
				{
					// A site at the server root yields "" rather than "/", so prepending the
					// result to a path that starts with a slash gives no double slash.
					if (HttpContext.Current.Request.ApplicationPath != "/")
					{
						// The prefix is cut from Request.Path using ApplicationPath's length, so
						// ApplicationPath "/shop" with path "/Shop/a.aspx" gives "/Shop", keeping
						// the casing the client sent.
						string appPath = HttpContext.Current.Request.Path.Substring_ext(0, HttpContext.Current.Request.ApplicationPath.Length);
						return appPath;
					}
					else
						return "";
				}
				else
					return WebUtils.Configs.AppPath;
			}
		}

                protected static string UpItemsPath
                {
                    get
                    {
                        string retVal = null;

                        XmlNode node;
                        node = RuntimeConfig.Current.GetNode("/Settings/Paths/UpItems/@mapTo");
                        if (node != null)
                            retVal = node.Value;
                        if (retVal == null)
                        {
                            node = RuntimeConfig.Current.GetNode("/Settings/Paths/UpItems/@path");
                            if (node != null)
                                retVal = node.Value;
                        }

                        if (retVal == null)
                            retVal = "/upItems";

                        return retVal;
                    }
                }

                /// <summary>
                /// Fyzicka cesta k datovemu adresari
                /// </summary>
                public static string LocalDataPath
                {
                    get
                    {
                        string retVal = null;
                        XmlNode node;

                        // Fallback chain: Data/@path, else UpItems/@path plus "/data", else
                        // "/upItems/data". For example, UpItems/@path = "/store" with no Data
                        // entry gives "/store/data" before it is expanded to a full local path.
                        node = RuntimeConfig.Current.GetNode("/Settings/Paths/Data/@path");
                        if (node != null)
                            retVal = node.Value;

                        if (retVal == null)
                        {
                            node = RuntimeConfig.Current.GetNode("/Settings/Paths/UpItems/@path");
                            if (node != null)
                                retVal = node.Value + "/data";
                        }
                        if (retVal == null)
                            retVal = "/upItems/data";

                        retVal = IoPathUtils.CalcFullLocalPath(retVal);

                        return retVal;
                    }
                }

                /// <summary>
                /// Cesta v app, kde je možné nacist obrazky nahrane uploadem
                /// </summary>
                public static string UpImgsPath
                {
                    get
                    {
                        string retVal = null;

                        XmlNode node;
                        // Uses the same @mapTo-then-@path order as UpItemsPath, but the last
                        // fallback builds on UpItemsPath, so an UpItems/@mapTo of "/u" gives
                        // "/u/imgs".
                        node = RuntimeConfig.Current.GetNode("/Settings/Paths/Imgs/@mapTo");
                        if (node != null)
                            retVal = node.Value;
                        if (retVal == null)
                        {
                            node = RuntimeConfig.Current.GetNode("/Settings/Paths/Imgs/@path");
                            if (node != null)
                                retVal = node.Value;
                        }

                        if (retVal == null)
                            retVal = UpItemsPath + "/imgs";

                        return retVal;
                    }
                }

                /// <summary>
                /// Lokalni cesta ke adresari s obr. uploadem
                /// </summary>
                public static string UpImgsLocalPath
                {
                    get
                        {
                        string retVal = null;
                        XmlNode node;

                        // Unlike UpImgsPath, @mapTo is ignored here: only @path values are
                        // consulted, because the result goes through CalcFullLocalPath to become a
                        // file-system path.
                        node = RuntimeConfig.Current.GetNode("/Settings/Paths/Imgs/@path");
                        if (node != null)
                            retVal = node.Value;

                        if (retVal == null)
                            {
                            node = RuntimeConfig.Current.GetNode("/Settings/Paths/UpItems/@path");
                            if (node != null)
                                retVal = node.Value + "/imgs";
                            }
                        if (retVal == null)
                            retVal = "/upItems/imgs";
                        retVal = IoPathUtils.CalcFullLocalPath(retVal);

                        return retVal;
                        }
                }

                /// <summary>
                /// Cesta k uploadem nahranym souborum
                /// </summary>
                public static string UpFilesPath
                {
                    get
                    {
                        string retVal = null;

                        XmlNode node;
                        // URL form for uploaded files; it mirrors UpImgsPath, with "/files" as the
                        // suffix on the UpItemsPath fallback.
                        node = RuntimeConfig.Current.GetNode("/Settings/Paths/Files/@mapTo");
                        if (node != null)
                            retVal = node.Value;
                        if (retVal == null)
                        {
                            node = RuntimeConfig.Current.GetNode("/Settings/Paths/Files/@path");
                            if (node != null)
                                retVal = node.Value;
                        }

                        if (retVal == null)
                            retVal = UpItemsPath + "/files";


                        return retVal;
                    }
                }
                
                /// <summary>
                /// Lokalni cesta ke adresari s upl. soubory
                /// </summary>
                public static string UpFilesLocalPath
                {
                    get
                        {
                            string retVal = null;
                            XmlNode node;

                            // Local counterpart of UpFilesPath: Files/@path, else UpItems/@path +
                            // "/files", else "/upItems/files", then expanded by CalcFullLocalPath.
                            node = RuntimeConfig.Current.GetNode("/Settings/Paths/Files/@path");
                            if (node != null)
                                retVal = node.Value;

                            if (retVal == null)
                            {
                                node = RuntimeConfig.Current.GetNode("/Settings/Paths/UpItems/@path");
                                if (node != null)
                                    retVal = node.Value + "/files";
                            }
                            if (retVal == null)
                                retVal = "/upItems/files";

                            retVal = IoPathUtils.CalcFullLocalPath(retVal);

                            return retVal;
                        }
                }
      
                /// <summary>
                /// Cesta k adresari, ktery je pouzivan jako docasne uloziste.
                /// </summary>
                public static string UpTempLocalPath
                {
                    get
            {
                    string retVal = null;
                    XmlNode node;

                    // Temp storage follows the same three-step chain with the "/temp" suffix, and
                    // every result is passed through CalcFullLocalPath.
                    node = RuntimeConfig.Current.GetNode("/Settings/Paths/Temp/@path");
                    if (node != null)
                    retVal = node.Value;

                    if (retVal == null)
                    {
                        node = RuntimeConfig.Current.GetNode("/Settings/Paths/UpItems/@path");
                        if (node != null)
                        retVal = node.Value + "/temp";
                    }
                    if (retVal == null)
                    retVal = "/upItems/temp";

                    retVal = IoPathUtils.CalcFullLocalPath(retVal);

                    return retVal;
                    }
                }

                public static string TrashLocalPath
                {
                    get
                    {
                        string retVal = null;
                        XmlNode node;

                        // The trash directory uses the same chain with "/trash": Trash/@path, else
                        // UpItems/@path + "/trash", else "/upItems/trash".
                        node = RuntimeConfig.Current.GetNode("/Settings/Paths/Trash/@path");
                        if (node != null)
                            retVal = node.Value;

                        if (retVal == null)
                            {
                            node = RuntimeConfig.Current.GetNode("/Settings/Paths/UpItems/@path");
                            if (node != null)
                                retVal = node.Value + "/trash";
                            }
                        if (retVal == null)
                            retVal = "/upItems/trash";

                        retVal = IoPathUtils.CalcFullLocalPath(retVal);

                        return retVal;
                    }
                }

                /// <summary>
                /// Adresar, ktery je vyhrazen pro adminsky system.
                /// </summary>
                public static string AdminPath
                {
                    get
                        {
                            // Defaults to "/admin" and is replaced only when the adminPath
                            // attribute node exists; VerifyRequest builds its allowed admin page
                            // paths from this value.
                            string retVal = "/admin";

                            XmlNode node;
                            node = RuntimeConfig.Current.GetNode("/Settings/Admin/@adminPath");
                            if (node != null)
                                retVal = node.Value;

                            return retVal;
                        }
                }

                public static string AdminUiPath
                {
                    get
                    {
                        string retVal = null;

                        XmlNode node;
                        // Falls back to AdminPath, so without either attribute it is "/admin";
                        // GlobBase.AppBase_Path appends "/AppBase" to it.
                        node = RuntimeConfig.Current.GetNode("/Settings/Admin/@adminUiPath");
                        if (node != null)
                            retVal = node.Value;

                        if (retVal == null)
                            retVal = AdminPath;

                        return retVal;
                    }
                }


                /// <summary>
                /// Velikost rezervy k default hodnotam v tridě Sorter
                ///</summary>
                internal static int SorterSeed
                    {
                    get { return 256; }
                    }

                internal static TimeSpan CacheDuration
                    {
		            get
		            {
                        // Sliding expiration that SiteConfigCacheObject uses when it stores its
                        // cache entry.
                        return TimeSpan.FromMinutes(60);
		            }
                    }
     
                /// <summary>
                /// Returns DateTime.MinValue; ErrDate is one day later, so the two never compare
                /// equal.
                /// </summary>
                protected internal static DateTime NullDate { get { return DateTime.MinValue; } }

                /// <summary>
                /// Datum odpovidajici vypoctu errorTimestamu
                ///</summary>
                protected internal static DateTime ErrDate { get { DateTime nd = DateTime.MinValue; return nd.AddDays(1); } }
 					
                #region REGISTRACE
                public static RegKeyL[] Registrations
                {
                    get
                    {
                        // Returns the array reference itself, so callers see the same instance
                        // held in _regServers; it is null before InicializeRegistrations.
                        return _regServers;
                    }
                }

                /// <summary>
                /// Follows one redirect step. An empty redirectTo means no target; otherwise the
                /// first registration whose serverName equals redirectTo exactly (case-sensitive
                /// ==) is returned, or null when none matches.
                /// </summary>
                protected static RegKeyL TargetRegistration(RegKeyL r)
                {
                    if (r.redirectTo == "")
                        return null;

                    foreach (RegKeyL regServer in _regServers)
                    {
                        if (r.redirectTo == regServer.serverName)
                            return regServer;
                    }

                    return null;
                }
                #endregion

                internal static class ProjectUtils
                {
                    internal static void InicializeRegistrations()
                        {
                        // Replaces the whole array in one assignment; a foreach already running
                        // over the old array keeps iterating it.
                        _regServers = RegUtils.ReadAndVerifyRegistrations();
                        }

                    internal static RegKeyL VerifyRequest()
                    {
                        // status records how far the method got and is appended to a
                        // NullReferenceException message below. For example, "(status = 30)" means
                        // the failure happened while building the Url from the request, and
                        // "(status = 1)" means it happened at the start of the try block, where
                        // the request host is read.
                        int status = 0;
                        try
                        {
                            status = 1;

                            string requestHost = HttpContext.Current.Request.Url.Host;
                            status = 10;
                            RegKeyL fullRegKey = null;

                            // An exact, case-insensitive host match returns at once. A "*"
                            // registration is only remembered and is used only when no host
                            // matches; if several exist, the last one in the array wins.
                            foreach (RegKeyL regServer in _regServers)
                            {
                                status = 20;
                                if (requestHost.Compare(regServer.serverName, Case.Insenzitive))
                                {
                                    return regServer;
                                }
    
                                if (regServer.serverName == "*")
                                    fullRegKey = regServer;
                            }

                            if (fullRegKey != null)
                            {
                                return fullRegKey;
                            }
    
                            // No registration fits the host: only the admin entry pages below may
                            // proceed, signalled by returning null, and every other path gets the
                            // bad-key exception.
                            status = 30;
                            Url currentUrl = new Url(HttpContext.Current.Request);
   
                            status = 40;
                            if (currentUrl.pathWithoutApp.EndsWith_ext(Glob.AdminPath + "/default.aspx", Case.Insenzitive))
                                return null;

                            if (currentUrl.pathWithoutApp.EndsWith_ext(Glob.AdminPath + "/login.aspx", Case.Insenzitive))
                                return null;

                            status = 50;
                            // main.aspx is let through only with an empty query string; with any
                            // query it falls through to the exception.
                            if (currentUrl.pathWithoutApp.EndsWith_ext(Glob.AdminPath + "/main.aspx", Case.Insenzitive) && currentUrl.queryString == "")
                                return null;

                            status = 60;
                            if (currentUrl.pathWithoutApp.EndsWith_ext(Glob.AdminPath + "/registration.aspx", Case.Insenzitive))
                                return null;

                            status = 70;
                            string badKeyMessage = TextUtils.GetAdminText("Registrations/BadKey3");
                            throw new CmsRegKeyExceptions(badKeyMessage);
                            }
                        catch (NullReferenceException ex)
                            {
                            // Rethrows with the status appended and the original as the inner
                            // exception; other exception types, such as CmsRegKeyExceptions,
                            // propagate unchanged.
                            throw new NullReferenceException(string.Format("{0} (status = {1})", ex.Message, status), ex);
                            }
                    }

                    /// <summary>
                    /// Decides whether the request is answered with a 301. serverRedirected is set
                    /// when r's redirectTo chain leads elsewhere or when r requires SSL on a
                    /// non-https request. pathRedirected is set when a default path exists and the
                    /// site root was requested. For example, if r redirects to "b" and b's
                    /// redirectTo is empty, the host becomes b's serverName and RedirectUtils.End
                    /// is called.
                    /// </summary>
                    internal static void RedirectIfNeeded(RegKeyL r)
                    {
                        string defaultPath = r.defaultPath;
                        RegKeyL r2 = r;

                        RegKeyL sr;
                        Url ru = new Url(HttpContext.Current.Request);

                        bool serverRedirected = false;
                        bool pathRedirected = false;

                        // Follows redirectTo links until a registration has none, leaving r2 at
                        // the final target; r itself is kept for the SSL, default-path and
                        // varyByLang checks.
                        while ((sr = TargetRegistration(r2)) != null)
                        {
                            r2 = sr;
                            serverRedirected = true;
                        }

                        // The SSL upgrade applies only when no server redirect happened. Requests
                        // other than GET and HEAD go to ErrorPages.ThrowSslError instead of being
                        // redirected.
                        if (!serverRedirected &&
                            r.useSsl && ru.protocol != "https")
                        {
                            if (HttpContext.Current.Request.RequestType != "GET" && HttpContext.Current.Request.RequestType != "HEAD")
                                ErrorPages.ThrowSslError();

                            // Redirects to r's own server; the https protocol is applied below
                            // through r2.useSsl, since r2 is now r.
                            r2 = r;
                            serverRedirected = true;
                        }

                        // r's default path takes precedence; the redirect target's default path is
                        // used only when r has none.
                        if (defaultPath == "")
                            defaultPath = r2.defaultPath;

                        #region  target path
                        if (defaultPath != "")
                        {
                            // Only a request for the site root ("/" or /default.aspx,
                            // case-insensitive) is sent to the default path; deeper URLs keep
                            // their path.
                            if (ru.pathWithoutApp.Compare("/default.aspx", Case.Insenzitive) || ru.pathWithoutApp == "/")
                            {
                                pathRedirected = true;
                            }
                        }
                        #endregion  target path

                        #region  redirect
                        if (serverRedirected || pathRedirected)
                        {
                            #region target server
                            if (serverRedirected)
                                ru.server = r2.serverName;
                            #endregion

                            #region target path
                            if (pathRedirected)
                            {
                                ru.pathWithoutApp = defaultPath;
                                // With varyByLang, the URL is translated into the client language
                                // from LangUtils.GetClientLang; Language.Empty leaves it
                                // untranslated.
                                if (r.varyByLang)
                                {
                                    Language cLang = LangUtils.GetClientLang();
                                    if (cLang != Language.Empty)
                                        ru = ru.GetTranslation(cLang);
                                }
                            }
                            #endregion

                            #region  use ssl
                            // SSL follows the final target, so after a server redirect r2's useSsl
                            // flag decides the protocol, not r's.
                            if (r2.useSsl)
                                ru.protocol = "https";
                            #endregion

                            #region  do redirect
                            // The Location header is absolute (server part plus URL), and status
                            // 301 marks the move as permanent.
                            HttpContext.Current.Response.RedirectLocation = ru.fullServerName + ru.fullUrl;
                            HttpContext.Current.Response.StatusCode = 301;
                            RedirectUtils.End();
                            #endregion
                        }
                        #endregion
                    }

                    internal static void InicializeProject(string projectName)
                    {
                        _projectID = 0;
                    }
                }

                /// <summary>
                /// Read from the runtime cache object on every call; OutputCache.isEnabled requires
                /// RunMode.Release.
                /// </summary>
                public static RunMode runMode
                {
                    get
                    {
                        RuntimeCacheObject tco = RuntimeCacheObject.Get();
                        return tco.runMode;
                    }
                }

                public static int ProjectID
                {
                    get
                    {
                        return _projectID;
                    }
                }

                public static string projectName
                {
                    get
                    {
                        return SiteConfig.Current.GetNodeValue("/Project/@name");
                    }
                }
                public static string projectTitle
                {
                    get
                    {
                        string title = SiteConfig.Current.GetNodeValue("/Project/@title");
                        // A null, empty or whitespace-only title falls back to the project name.
                        if (title == null || title.Trim() == "")
                            title = projectName;

                        return title;
                    }
                }

		public static string AdminLang
		{
			get
			{
                string adminLang = RuntimeConfig.Current.GetNodeValue("/Settings/Admin/@language");
                // Only an empty value is replaced by "cs"; any other value is returned exactly as
                // configured.
                if (adminLang == "")
                    adminLang = "cs";

                return adminLang;
			}
		}

                public static bool IsAdminEnabled
                    {
                    get
                        {
                        // The admin is enabled unless @deny converts to true.
                        return !RuntimeConfig.Current.GetNodeValue("/Settings/Admin/@deny", false).ToBool();
                        }
                    }

                public static int LoginTimeout
                    {
                    get
                        {
                        return RuntimeConfig.Current.GetNodeValue("/Settings/Admin/@loginTimeout").ToInt();
                        }
                    }
                
                /// <summary>
                /// Identifikace v configu
                /// </summary>
                public static ImgTrasher.TrashMethod TrashMethod
                    {
                    get
                        {
                        string method = RuntimeConfig.Current.GetNodeValue("/Settings/Uploads/@trashMethod");
                        // Move is the default; only the value "delete", compared case-sensitively,
                        // selects Delete.
                        ImgTrasher.TrashMethod retVal = ImgTrasher.TrashMethod.Move;

                        if (method.Compare("delete", Case.Senzitive))
                            retVal = ImgTrasher.TrashMethod.Delete;

                        return retVal;
                        }
                    }


		/// <summary>
		/// Default 4096
		/// </summary>
                public static int UpMaxFileLength
                    {
                    get
                        {
                        int retVal = RuntimeConfig.Current.GetNodeValue("/Settings/Uploads/@sizeLimit").ToInt(1024*4);

                        return retVal;
                        }
                    }


		/// <summary>
		/// Default = true
		/// </summary>
		public static bool UpSanitizeNames
		{
			get
			{
				bool retVal = RuntimeConfig.Current.GetNodeValue("/Settings/Uploads/@sanitizeNames").ToBool(true);

				return retVal;
			}
		}

		/// <summary>
		/// Default = false
		/// </summary>
		public static bool IsLangExiEnabled
		{
			get
			{
				bool retVal = RuntimeConfig.Current.GetNodeValue("/NonFormal/LangExi/@enabled").ToBool();

				return retVal;
			}
		}


		#region REQUEST INFO
		/// <summary>
		/// Per-request state is stored in HttpContext.Items under the Cx.RequestInfo key; with no
		/// HttpContext, it is read from the thread's named data slot instead. A missing value in
		/// either place throws WrongImplementationException, so this must not be read before a
		/// RequestInfo has been stored.
		/// </summary>
		public static RequestInfo CurrentRequest
		{
			get
			{
				if (HttpContext.Current != null)
				{
					RequestInfo retVal = (RequestInfo)HttpContext.Current.Items[Cx.RequestInfo];
					if (retVal == null)
					{
						// CmsModule.VerifyModuleLoad is called first; if it returns, the
						// WrongImplementationException below follows.
						CmsModule.VerifyModuleLoad();

						throw new WrongImplementationException("Chyba implementace. Ex 286.");
					}

					return retVal;
				}
				else
				{
					System.LocalDataStoreSlot dataSlot = System.Threading.Thread.GetNamedDataSlot(ThreadSlot.RequestInfo);
					RequestInfo retVal = (RequestInfo)System.Threading.Thread.GetData(dataSlot);
					if (retVal == null)
					{
						throw new WrongImplementationException("Chyba implementace. Ex 276.");
					}

					return retVal;
				}
			}
		}

		/// <summary>
		/// Lingvisticka verze stranky
		/// </summary>
		public static Language Lang
		{
			get
			{
				// Both Lang and User throw CurrentRequest's exceptions when no RequestInfo is
				// stored. When the stored object is a BeforeRewriteRequestInfo, Lang comes from
				// the original URL's language directory.
				return CurrentRequest.Lang;
			}
		}
		
		/// <summary>
		/// Informace o prihlasenem uzivateli
		/// </summary>
		public static UserInfo User
		{
			get
			{
				return CurrentRequest.User;
			}
		}

		#endregion

		#region CLASSES
		/// <summary>
		/// The application's implementation of the AppBase Glob: paths come from WebUtils.Configs,
		/// and AppBase resources sit under AdminUiPath, giving "/admin/AppBase" with default
		/// settings.
		/// </summary>
		public class GlobBase : BetAppBase_.Glob
		{
			public override string LocalAppPath
			{
				get
				{
					return WebUtils.Configs.LocalAppPath;
				}
			}
			
			public override string AppPath
			{
				get
				{
					return WebUtils.Configs.AppPath;
				}
			}
                        public override string AppBase_Path
                            {
                            get
                                {
                                return Glob.AdminUiPath + "/AppBase";
                                }
                            }

			// Chyby se zachytavaji vzdy; kam se zapisi, urcuje runtime.config (Bet.JellyPot.ErrorHandler)
			public override bool errCatch
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Tato trida nemusi existovat, je zde pouze kvuli spravne funkci aplikace
		/// pod pred-ASP.NET2.0 kompilatorem, ktery vkladal to co je v App_Code mimo namepace
		/// </summary>
		internal class BackCompatibility
		{
		}
		#endregion

        /// <summary>
        /// Output cache settings, read from RuntimeConfig on each access.
        /// </summary>
        internal static class OutputCache
        {
            public static bool isEnabled
                {
                get
                    {
                        bool retVal = RuntimeConfig.Current.GetNodeValue("/Settings/OutputCache/@enable").ToBool();

                        // Enabled only when the config flag is true and the run mode is Release;
                        // every other run mode returns false.
                        return retVal && Glob.runMode == RunMode.Release;
                    }
                }

            public static int duration
                {
                get
                    {
                        // Falls back to 300 when the attribute gives no usable integer.
                        int retVal = RuntimeConfig.Current.GetNodeValue("/Settings/OutputCache/@duration").ToInt(300);

                        return retVal;
                    }
                }

            public static bool ignoreNoCacheHeader
            {
                get
                {
                    bool retVal = RuntimeConfig.Current.GetNodeValue("/Settings/OutputCache/@ignoreNoCacheHeader").ToBool();

                    return retVal;
                }
            }

            public static bool isForAllUsers
                {
                get
                    {
                        // An exact, case-sensitive match on "forAll"; any other value, including a
                        // missing one, yields false.
                        bool retVal = RuntimeConfig.Current.GetNodeValue("/Settings/OutputCache/@mode") == "forAll";

                        return retVal;
                    }
                }
         }
	}
}
