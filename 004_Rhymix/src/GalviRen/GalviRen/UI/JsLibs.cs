/*
 * Catalogues the script files the UI can load, each as a fresh library object whose depends array
 * names the libraries that must load before it. Controls lists application scripts, JQuery builds
 * jQuery and jQuery UI paths from the current version and minified settings, and Js3Libs points at
 * bundled plugin scripts. Every property constructs a new instance on each read, so changes to the
 * static JQuery settings affect only libraries read afterwards.
 */
#pragma warning disable 1591

using GalviRen;
using System;
using System.IO;
using System.Web;

namespace Bet.AppBase.UI
{
    public partial class JsLibs : JsSimpleLibrary
    {
        public class Controls
        {
            public static JsLibs JSelect { get { return new JsLibs("/controls/jSelect.js", JsLibs.JQuery.Main); } }
            /// <summary>m03 nahrazen novou knihovnou jListPicker
            /// <para>Knihovna pro přidávání položek v m03. Nutno načíst i css styly!!</para>
            /// </summary>
            public static JsLibs jm03 { get { return new JsLibs("/controls/jm.js"); } }

            public static JsLibs JListPicker { get { return new JsLibs("/controls/jListPicker.js", JsLibs.JQuery.Main, JsLibs.JQuery.UiCore, JsLibs.Tables); } }
            public static JsLibs ControlsMain { get { return new JsLibs("/controls/controls.js", JsLibs.Utils, JsLibs.Browsers, JsLibs.JQuery.Main); } }
            public static JsLibs DatumDobaCasCena { get { return new JsLibs("/controls/controls_date.js", JsLibs.DateTime, JsLibs.Decimal, JsLibs.JQuery.Main); } }
            /// <summary>
            /// Knihovna pro item menu
            /// </summary>
            public static JsLibs ItemMenu { get { return new JsLibs("/controls/itemMenu.js", JsLibs.JQuery.Main); } }
        }

        public class JQuery : JsSimpleLibrary
        {
            /// <summary>
            /// Read by CalculatePath on every construction; true selects the /minified folder and a
            /// .min file name, false the /uncompressed folder and the plain name.
            /// </summary>
            public static bool minified = true;
            public static string jQueryVersion = "3.6.0";
            public static string jQueryUIVersion = "1.13.0";

            protected JQuery(string path)
            {
                this.path = CalculatePath(path);
            }

            protected JQuery(string path, params IJsLibrary[] depends)
                : this(path)
            {
                this.depends = depends;
            }

            /// <summary>
            /// Example with minified true and version 3.6.0: '/jquery-{ver}.js' has extension
            /// '.js', becomes '/jquery-{ver}.min.js', then '/jquery-3.6.0.min.js', and is prefixed
            /// with AppPath, AppBase_Path and '/jScripts/jQuery/minified'.
            /// </summary>
            protected static string CalculatePath(string path)
            {
                string verse = "/uncompressed";
                if (minified)
                {
                    string ext = Path.GetExtension(path);
                    path = Strings.RemoveSuffix(path, ext, Case.Senzitive) + ".min" + ext;
                    verse = "/minified";
                }
                path = path.Replace("{ver}", jQueryVersion)
                    .Replace("{uiver}", jQueryUIVersion);
                return Glob.Current.AppPath + Glob.Current.AppBase_Path + "/jScripts/jQuery" + verse + path;
            }

            /// <summary>
            /// False makes the registry skip appending JsUtils.versionNumber to these paths.
            /// </summary>
            public override bool alterVerse
            {
                get
                {
                    return false;
                }
            }

            public static JQuery Main { get { return new JQuery("/jquery-{ver}.js"); } }
            /// <summary>
            /// UiCore depends on Main, so registering UiCore alone also loads jQuery before it.
            /// </summary>
            public static JQuery UiCore { get { return new JQuery("/jquery-ui-{uiver}/jquery-ui.js", JQuery.Main); } }
            #region Obsoleted
            /// <summary>
            /// These old names all return UiCore, so registering several of them adds the jQuery UI
            /// file only once, since the registry skips a path it already holds.
            /// </summary>
            [Obsolete("Knihovna je zahrnuta v UiCore")]
            public static JQuery UiDraggable { get { return JQuery.UiCore; } }
            [Obsolete("Knihovna je zahrnuta v UiCore")]
            public static JQuery UiDroppable { get { return JQuery.UiCore; } }
            [Obsolete("Knihovna je zahrnuta v UiCore")]
            public static JQuery UiResizable { get { return JQuery.UiCore; } }
            [Obsolete("Knihovna je zahrnuta v UiCore")]
            public static JQuery UiSelectable { get { return JQuery.UiCore; } }
            [Obsolete("Knihovna je zahrnuta v UiCore")]
            public static JQuery UiSortable { get { return JQuery.UiCore; } }
            [Obsolete("Knihovna je zahrnuta v UiCore")]
            public static JQuery UiButton { get { return JQuery.UiCore; } }
            [Obsolete("Knihovna je zahrnuta v UiCore")]
            public static JQuery UiDialog { get { return JQuery.UiCore; } }
            #endregion
        }
        public class Js3Libs
        {
            /// <summary>
            /// Recomputed on each read from the current Glob settings.
            /// </summary>
            static string libDir { get { return Glob.Current.AppPath + Glob.Current.AppBase_Path + "/jScripts/js3Libs"; } }
            /// <summary>
            /// FileUpload pulls in UiCore and, through it, jQuery Main.
            /// </summary>
            public static JsSimpleLibrary FileUpload { get { return new JsSimpleLibrary(libDir + "/jQueryFileUpload/jquery.fileupload.js", JsLibs.JQuery.UiCore); } }
            public static JsSimpleLibrary LoadImage { get { return new JsSimpleLibrary(libDir + "/LoadImage/load-image.js"); } }
        }
    }
}
