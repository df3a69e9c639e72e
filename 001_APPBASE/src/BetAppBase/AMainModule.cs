/*
 * Base HTTP module that runs a one-time, process-wide startup guarded by a static flag and a lock,
 * then attaches request pipeline handlers that derived modules can override. Startup registers the
 * global Glob and error handler, hooks configuration load events, and initializes the cache
 * manager and timers. The config hooks register app.config with its schema and, once AppConfig
 * exists, point database logging at the configured log file. Each request first calls
 * Configs.Ensure, and pipeline errors go to the registered error handler.
 */
using System;
using System.IO;
using System.Threading;
using System.Web;
using Bet.Database;
using Bet.WebUtils;
using GalviRen;

namespace Bet.AppBase
{
    public abstract class AMainModule : IHttpModule
    {
        /// <summary>
        /// Static, so every module instance in the process shares it; it is set only after startup
        /// completes under configEventsLock.
        /// </summary>
        protected static bool _isLoaded = false;
        private static object configEventsLock = new object();

        #region Registrace tridy

        protected void RegisterGlob(Glob g)
        {
            Glob.SetMainGlob(g);
        }

        protected void RegisterErrorHandler(IErrorHandler eh)
        {
            ErrorHandler.SetMainErrorHandler(eh);
        }

        protected void RegisterTextsFactory(ITextsFactory tf)
        {
            Texts.SetFactory(tf);
        }

        /// <summary>
        /// Derived modules override this to give AppConfig.AfterLoad a different validator; the
        /// base returns a default AppConfigValidator.
        /// </summary>
        protected virtual AppConfigValidator GetAppConfigValidator()
        {
            return new AppConfigValidator();
        }

        #endregion

        //// Init ve IHttpModule

        public void Init(HttpApplication app)
        {
            // ASP.NET may create several HttpApplication instances and calls Init on each, so
            // startup runs once behind _isLoaded while the handlers below are attached to every
            // instance.
            App_InternalStart(app);

            app.BeginRequest += new EventHandler(App_BeginRequest);
            app.AuthenticateRequest += new EventHandler(App_AuthenticateRequest);
            app.AcquireRequestState += new EventHandler(App_AcquireRequestState);
            app.EndRequest += new EventHandler(App_EndRequest);
            app.Error += new EventHandler(App_Error);
        }

        public void Dispose()
        {
            App_End();
        }

        //// Nyni jsou definovany eventy pouzitelne prepisem v podani

        //// Inner - custom

        private void App_InternalStart(HttpApplication app)
        {
            // Fast path without the lock; the inner check repeats it because another thread may
            // finish startup while this one waits.
            if (_isLoaded) return;

            // Waits at most 15 seconds for a thread already doing startup; on timeout a
            // ConfigLoadException is thrown rather than continuing unconfigured.
            if (Monitor.TryEnter(configEventsLock, TimeSpan.FromSeconds(15)))
            {
                try
                {
                    if (!_isLoaded) // double-check
                    {
                        // Runs before the config hooks are attached, so Glob and the error handler
                        // are registered before any configuration event can fire.
                        App_Start_RegisterAppParts();

                        Configs.BeforeLoad += new ConfigEventHandler(App_Start_BeforeConfigsLoad);
                        Configs.AfterLoad += new ConfigEventHandler(App_Start_AfterConfigsLoad);

                        CacheManager.Inicialize(app.Context.Cache);
                        Timers.Inicialize();

                        _isLoaded = true;
                    }
                }
                finally
                {
                    Monitor.Exit(configEventsLock);
                }
            }
            else
                throw new ConfigLoadException("Proces registrace událostí nebyl dokoncen v danem casovem limitu 15 sec. (WebIn.CmsModule)");
        }

        protected virtual void App_Start_RegisterAppParts()
        {
            // ErrorHandler.Current is null on first startup, so passing it makes
            // SetMainErrorHandler install a default ErrorHandler; a handler can be set only once,
            // so an override that registers its own must not also call this base method.
            RegisterGlob(Glob.Current);
            RegisterErrorHandler(ErrorHandler.Current);
        }

        protected virtual void App_Start_BeforeConfigsLoad()
        {
            // app.config is registered only when it exists under Configs.AppPath, validated
            // against app.xsd in the AppBase xsd folder; otherwise AppConfig stays unloaded.
            if (File.Exists(HttpContext.Current.Server.MapPath(Configs.AppPath + "/app.config")))
            {
                string appPath = HttpContext.Current.Server.MapPath(Configs.AppPath + "/app.config");
                string appXsdPath = HttpContext.Current.Server.MapPath(Configs.AppPath + Glob.Current.AppBase_Path + "/xsd/app.xsd");
                ConfigInfo ci = Configs.GetConfigInfoAbsolute(Cfg.App, appPath, appXsdPath);
                ci.AfterLoad += AppConfigAfrerLoad;
                ci.Register();
            }
        }

        protected virtual void App_Start_AfterConfigsLoad()
        {
            // Inicializace protokolovani databazove operace
            if (AppConfig.Current != null)  // AppConfig.Current se muze vytvorit v AppConfigAfrerLoad
            {
                Db.logFile = new LogFile(AppConfig.Current.GetNode("/Database/LogFile"));
            }
        }

        private void AppConfigAfrerLoad()
        {
            AppConfig.AfterLoad(GetAppConfigValidator());
        }

        //// Handling overridable hadlers

        protected virtual void App_BeginRequest(object sender, EventArgs e)
        {
            // Every request calls Configs.Ensure first, so configuration is in place before the
            // later pipeline stages run.
            Configs.Ensure();
        }

        protected virtual void App_AuthenticateRequest(object sender, EventArgs e)
        {
        }

        protected virtual void App_AcquireRequestState(object sender, EventArgs e)
        {
        }

        protected virtual void App_EndRequest(object sender, EventArgs e)
        {
        }

        protected virtual void App_End()
        {
            // Dispose runs for each module instance, so this may be reached more than once per
            // process.
            Timers.Dispose();
        }

        protected virtual void App_Error(object sender, EventArgs e)
        {
            // If startup never registered a handler, passing null installs a default ErrorHandler
            // so the call below has a target.
            if (ErrorHandler.Current == null)
                ErrorHandler.SetMainErrorHandler(null);

            ErrorHandler.Current.HandleError();
        }
    }
}
