/*
 * Describes a script file by its path and the libraries it depends on, which JsRegistry walks to
 * add dependencies before the file itself. Register hands the instance to JsUtils.RegisterJsLib;
 * alterVerse tells the registry whether it may add JsUtils.versionNumber to the path, and cssFiles
 * lists stylesheets registered along with the script.
 */
using GalviRen;

namespace Bet.AppBase.UI
{
    #pragma warning disable 1591

    /// <summary>
    /// Obsahuje popis UI knihovny, nebo člen v registru skriptů.
    /// </summary>
    public class JsSimpleLibrary : IJsLibrary
    {
        public virtual string packName
        {
            get { return null; }
        }

        public virtual string path
        {
            get;
            protected set;
        }

        public virtual IJsLibrary[] depends
        {
            get;
            protected set;
        }

        public virtual bool alterVerse { get; set; }
        public virtual ICssFile[] cssFiles { get; protected set; }

        public void Register()
        {
            JsUtils.RegisterJsLib(this);
        }

        /// <summary>
        /// Every public constructor chains here, so alterVerse starts true unless a subclass
        /// overrides it.
        /// </summary>
        protected JsSimpleLibrary()
        {
            alterVerse = true;
        }

        public JsSimpleLibrary(string path)
            : this()
        {
            this.path = path;       
        }

        /// <summary>
        /// The two parts are joined with a single '/', so path should not end with one.
        /// </summary>
        public JsSimpleLibrary(string path, string fileName)
            : this()
        {
            this.path = path + "/" + fileName;
        }

        public JsSimpleLibrary(string path, params IJsLibrary[] depends)
            : this(path)
        {
            this.depends = depends;
        }

        public JsSimpleLibrary(string path, string fileName, params IJsLibrary[] depends)
            : this(path, fileName)
        {
            this.depends = depends;
        }
    }
}
