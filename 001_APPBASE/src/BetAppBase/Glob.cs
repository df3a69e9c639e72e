/*
 * Holds application-wide settings behind one shared instance. Current returns the instance
 * registered once through SetMainGlob, or a lazily created default Glob until that happens. The
 * virtual path and date properties let a registered subclass override them. The error settings
 * read the Errors section through AppConfig.Current on each access and build new objects every
 * time.
 */
using System;
using System.Xml;
using Bet.Database;
using GalviRen;
using Bet.WebUtils;
using Bet.Xml;

namespace Bet.AppBase
{
    public class Glob
    {
        private static Glob _defaultG;
        private static Glob _g = null;

        public static Glob Current
        {
            get
            {
                // Until SetMainGlob runs, a separate default Glob is returned, so a reference
                // taken before registration keeps pointing at the default.
                if (_g == null)
                {
                    if(_defaultG == null)
                        _defaultG = new Glob();

                    return _defaultG;
                }

                return _g;
            }
        }

        /// <summary>
        /// A second call throws; passing null registers a plain Glob, which still blocks any later
        /// registration.
        /// </summary>
        internal static void SetMainGlob(Glob g)
        {
            if (_g != null)
            {
                throw new Exception("Třídu Glob lze určit pouze jednou - nejlepe v metode App_Start_RegisterAppParts hlavního modulu.");
            }

            if (g == null)
            {
                g = new Glob();
            }

            _g = g;
        }

        protected Glob()
        {
        }

        [Obsolete("Pouzij JsLibs.TableSep", true)]
        public string bTabSep
        {
            get { return "^^"; } // je v js
        }

        [Obsolete("Pouzij JsLibs.TableSingleSep", true)]
        public string bTabSingleSep
        {
            get { return "^"; } // je v js
        }


        public virtual string AppBase_Path
        {
            get { return "/AppBase"; }
        }

        public virtual string LocalAppPath
        {
            get { return Configs.LocalAppPath; }
        }

        public virtual string AppPath
        {
            get { return Configs.AppPath; }
        }

        /// <summary>
        /// Reads through Current rather than this, so on every instance the value comes from the
        /// registered Glob's AppPath.
        /// </summary>
        public virtual string StylePath
        {
            get { return Current.AppPath; }
        }

        public virtual DateTime NullDate
        {
            get { return new DateTime(1900, 1, 1); } // pro SQL server 2005
        }

        protected string ConnStringInner
        {
            get { return AppConfig.Current.GetNodeValue("/Database/@connString"); }
        }

        //////// informace existujici pouze pokud je app.config vubec vytvoren, tzn nastaven do app.config

        public virtual LogFile errLog
        {
            get { return new LogFile(AppConfig.Current.GetNode("/Errors/LogFile")); }
        }

        public virtual bool errCatch
        {
            get
            {
                bool ec = true;
                // Only the exact string "false" turns catching off; a missing attribute or any
                // other value leaves it on.
                if (AppConfig.Current.GetNodeValue("/Errors/@catch") == "false")
                    ec = false;
                return ec;
            }
        }

        public virtual LogMailServerDefinition errEmailServer
        {
            get
            {
                XmlElement el = (XmlElement)AppConfig.Current.GetNode("/Errors/LogMail");
                // Yields null when the Errors/LogMail node is absent, since casting a null node
                // gives null.
                if (el == null)
                    return null;

                return new LogMailServerDefinition(el);
            }
        }
    }
}
