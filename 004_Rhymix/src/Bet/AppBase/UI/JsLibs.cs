using System;
using GalviRen;
using System.Web;

namespace Bet.AppBase.UI
{
    /// <summary>
    /// Reprezentuje standardní JavaScript popř. CSS knihovny
    /// </summary>
    public partial class JsLibs : JsSimpleLibrary
    {
        #region Base + root

        public const string TablesSep = "^^";
        public const string TablesSingleSep = "^";
        public const string TableCollapsedRow = "jCollapsedRow";

        public override bool alterVerse
        {
            get
            {
                return true;
            }
        }

        protected JsLibs(string path)
        {
            this.path = CalculatePath(path);
        }

        protected JsLibs(string path, params IJsLibrary[] depends)
            : this(path)
        {
            this.depends = depends;
        }

        protected virtual string CalculatePath(string path)
        {
            return Glob.Current.AppPath + Glob.Current.AppBase_Path + "/jScripts" + path;
        }

        #endregion

        #region Common scripts - common/*.js

        /// <summary>
        /// Knihovna pro detekci prohlížeče
        /// </summary>
        public static JsLibs Browsers { get { return new JsLibs("/common/browsers.js"); } }
        /// <summary>
        /// Knihovna pro práci s daty a časem
        /// </summary>
        public static JsLibs DateTime { get { return new JsLibs("/common/datetime.js", JsLibs.Utils); } }
        /// <summary>
        /// Knihovna pro práci s desetinými čísly
        /// </summary>
        public static JsLibs Decimal { get { return new JsLibs("/common/decimal.js", JsLibs.Utils); } }
        /// <summary>Knihovna pro zprevoznění tabulek</summary>
        public static JsLibs Tables { get { return new JsLibs("/common/tables.js", new IJsLibrary[] { JsLibs.Browsers, JsLibs.JQuery.Main }); } }
        /// <summary>Knihovna pro filtrování tabulek</summary>
        public static JsLibs TableFilter { get { return new JsLibs("/common/tableFilter.js", new IJsLibrary[] { JsLibs.JQuery.Main, JsLibs.Tables }); } }
        /// <summary>Knihovna obsahující zpracování textového výstupu, praci s poli, řetězci, volání serverových metod atp.</summary>
        public static JsLibs Utils { get { return new JsLibs("/common/utils.js"); } }

        #endregion

        #region Main scripts - *.js

        /// <summary>
        /// Knihovna pro výpis modálních oken s textem nebo HTML.
        /// </summary>
        public static JsLibs Dialogs { get { return new JsLibs("/controls/dialogs.js", JsLibs.Browsers, JsLibs.Utils, JsLibs.JQuery.Main); } }
        /// <summary>
        /// Obsahuje anglické texty pro knihovnu appBase.js a všechny ostatní knihovny používané v appBase.
        /// </summary>
        public static JsLibs EnTextLib { get { return new JsLibs("/texts/en.js", JsLibs.JQuery.Main); } }

        #endregion
        #region Global registrations

        /// <summary>
        /// Připojí texty pro knihovny appBase.js ve verzi pro jazyk angličtina. 
        /// <para>appBase.js není funkční bez připojeného jazyka. Jinými slovy, pokud chcete používat appBase.js, je nutno si připojit některou z knihoven přeložených texů pro daný jazyk.</para>
        /// </summary>
        public static void RegisterEnTextLib()
        {
            JsLibs.EnTextLib.Register();
            JsUtils.RegisterJsVariableOnce("appBaseLang", "en");
        }

        #endregion
    }

}
