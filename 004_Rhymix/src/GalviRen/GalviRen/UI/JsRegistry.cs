/*
 * Collects, for one HTTP request, everything a page needs emitted: script files in dependency
 * order, stylesheets, JavaScript snippets, namespace aliases, document-ready code and HTML
 * fragments. Current stores the instance in HttpContext.Current.Items, so all callers in a request
 * share it until Forget removes it. Adders fill lazily created lists, some skipping duplicates,
 * and the Get methods hand the lists back as arrays. Library and namespace registration throws
 * during ajax requests.
 */
using System;
using System.Collections.Generic;
using GalviRen;
using System.Web;

namespace Bet.AppBase.UI
{
    #pragma warning disable 1591

    /// <summary>
    /// Registry pro JavaScript kódy, styly, knihovny a ostatní informace potřebné při tvorbě stránky.
    /// </summary>
    internal class JsRegistry
    {
        #region private members

        /// <summary>
        /// Lists stay null until first use; the Get methods turn a null list into a null result,
        /// not an empty array.
        /// </summary>
        private List<IJsRegistrableCode> _jsCodes;
        /// <summary>
        /// Holds names passed to the named AddJsCode overload; unnamed additions are not recorded
        /// here, so they never block a later named one.
        /// </summary>
        private List<string> _jsCodeNames;
        private List<string> _jsLibs;
        private List<string> _jsDocReady;
        private List<JsNamespace> _jsNamespaces;
        private List<ICssObject> _css;
        private List<string> _html;

        #endregion private members

        #region static members

        /// <summary>
        /// Vrací instanci registru, která je uložená v requestu.
        /// </summary>
        internal static JsRegistry Current
        {
            get
            {
                // Creates the registry on first access in a request; needs a live HttpContext,
                // otherwise HttpContext.Current is null and this throws.
                JsRegistry ret = (JsRegistry)HttpContext.Current.Items["GalviRen.JsRegistry"];
                if (ret == null)
                {
                    ret = new JsRegistry();
                    HttpContext.Current.Items["GalviRen.JsRegistry"] = ret;
                }
                return ret;
            }
        }

        /// <summary>
        /// Zapomene registr uložený v requestu.
        /// </summary>
        internal static void Forget()
        {
            // After removal the next Current read starts an empty registry.
            HttpContext.Current.Items.Remove("GalviRen.JsRegistry");
        }

        /// <summary>
        /// Uložil se v requestu neboí nějaký registr.
        /// </summary>
        /// <returns></returns>
        internal static bool IsExists()
        {
            return HttpContext.Current.Items["GalviRen.JsRegistry"] != null;
        }

        #endregion static members     

        #region constructor

        protected JsRegistry()
        {
        }

        #endregion constructor

        #region methods for registry

        /// <summary>
        /// Vloží javascript do registru.
        /// </summary>
        /// <param name="code"></param>
        internal void AddJsCode(IJsRegistrableCode code)
        {
            if (this._jsCodes == null)
                this._jsCodes = new List<IJsRegistrableCode>();
            this._jsCodes.Add(code);
        }

        /// <summary>
        /// Vloží javascriptovou funkci do registru pokud se neopakuje.
        /// </summary>
        /// <param name="codeName"></param>
        /// <param name="code"></param>
        internal void AddJsCode(string codeName, IJsRegistrableCode code)
        {
            // The duplicate check uses List.Contains with ordinal string equality, so names
            // differing only in case are both added, and the first code under a name wins.
            bool add = true;
            if (this._jsCodeNames != null)
                if (this._jsCodeNames.Contains(codeName)) add = false;
            if (add) 
            {
                if (this._jsCodes == null)
                    this._jsCodes = new List<IJsRegistrableCode>();
                this._jsCodes.Add(code);

                if (this._jsCodeNames == null)
                    this._jsCodeNames = new List<string>();
                this._jsCodeNames.Add(codeName);
            }
        }

        /// <summary>
        /// Snippets are kept in call order and only combined in GetJsCodes.
        /// </summary>
        internal void AddDocumentReady(string code)
        {
            if (this._jsDocReady == null)
                this._jsDocReady = new List<string>();
            this._jsDocReady.Add(code);
        }

        /// <summary>
        /// Vrací všechny vložené javascripty z registru.
        /// </summary>
        /// <returns></returns>
        internal IJsRegistrableCode[] GetJsCodes()
        {
            //Pokud jsou namespacy
            if (_jsNamespaces != null && _jsNamespaces.Count > 0)
            {
                if (_jsCodes == null)
                    _jsCodes = new List<IJsRegistrableCode>();
                // Namespace declarations are inserted at the front of the stored code list itself,
                // not a copy, so aliases are declared before any other registered code.
                _jsCodes.InsertRange(0, _jsNamespaces);
            }

            //Převedení document ready do zvlášť rovnice.
            string doc_ready = null;
            // All ready snippets are joined with newlines into one jQuery $(document).ready
            // handler, appended after every other code item through AddJsCode.
            if (_jsDocReady != null && _jsDocReady.Count > 0)
                doc_ready = string.Format("$(document).ready(function() {{\r\n{0}\r\n}});"
                    , Strings.Join(Environment.NewLine, this._jsDocReady.ToArray()));
            if (doc_ready != null)
                AddJsCode(new JsRawCode(doc_ready));

            //Vrácení 
            if (this._jsCodes == null)
                return null;
            // Null here means no code, namespace or ready snippet was ever added.
            return this._jsCodes.ToArray();
        }

        /// <summary>
        /// Vloží HTML fragment do registru.
        /// </summary>
        /// <param name="code"></param>
        internal void AddHtml(string code)
        {
            if (this._html == null)
                this._html = new List<string>();
            this._html.Add(code);
        }

        /// <summary>
        /// Vrací vložené HTML fragmenty.
        /// </summary>
        /// <returns></returns>
        internal string[] GetHtmls()
        {
            if (this._html == null)
                return null;
            return this._html.ToArray();
        }

        /// <summary>
        /// Vloží styl do registru.
        /// </summary>
        /// <param name="css"></param>
        internal void AddStyle(ICssFile css)
        {
            if (this._css == null)
                this._css = new List<ICssObject>();

            // Files are unique by path compared ignoring case; a second file with the same path is
            // dropped, while inline ICssCode entries are never deduplicated.
            foreach (ICssObject obj in this._css)
                if (obj is ICssFile && Strings.Compare(((ICssFile)obj).path, css.path, Case.Insenzitive))
                    return;
            this._css.Add(css);
        }

        /// <summary>
        /// Vloží styl do registru.
        /// </summary>
        /// <param name="css"></param>
        internal void AddStyle(ICssCode css)
        {
            if (this._css == null)
                this._css = new List<ICssObject>();
            this._css.Add(css);
        }

        protected void RegisterCssFile(IJsLibrary js)
        {
            // Runs for each library added, repeated ones included; AddStyle drops stylesheet paths
            // already present.
            if (js.cssFiles == null) return;
            foreach (ICssFile path in js.cssFiles)
                AddStyle(path);
        }

        /// <summary>
        /// Vrací vložené styly z registru.
        /// </summary>
        /// <returns></returns>
        internal ICssObject[] GetCss()
        {
            if (this._css == null) return null;
            return this._css.ToArray();
        }

        /// <summary>
        /// Vloží knihovnu do registru.
        /// </summary>
        /// <param name="lib"></param>
        internal void AddLib(string path, params IJsLibrary[] dependes)
        {
            // Libraries can be registered only outside ajax requests; an ajax request throws
            // JsException.
            if (PageUtils.IsAjax)
                throw new JsException("Unallowed js library registration in ajax request.");
            JsSimpleLibrary lib = new JsSimpleLibrary(path, dependes);
            AddComplexLib(lib);
        }

        /// <summary>
        /// Vloží knihovnu do registru.
        /// </summary>
        /// <param name="lib"></param>
        internal void AddLib(IJsLibrary lib)
        {
            if (PageUtils.IsAjax)
                throw new JsException("Unallowed js library registration in ajax request.");
            AddComplexLib(lib);
        }

        protected void AddSimpleLib(IJsLibrary lib)
        {
            // A library without a path adds nothing itself, although AddComplexLib still adds its
            // dependencies.
            if (lib.path == null) return;

            string path = lib.path;
            // The version is added only when the library allows it and JsUtils.versionNumber is
            // non-empty; the duplicate check then compares the versioned path, case-sensitively.
            if (lib.alterVerse && Strings.NotNullOrEmpty(JsUtils.versionNumber))
                path = JsUtils.AddVersionNumber(path, JsUtils.versionNumber);

            if (this._jsLibs == null)
                this._jsLibs = new List<string>();
            if (!this._jsLibs.Contains(path))
                this._jsLibs.Add(path);
            
            RegisterCssFile(lib);
        }

        protected void AddComplexLib(IJsLibrary library)
        {
            // Example: A depends on [B, C] and B on [D]; GetAllChillds yields D, B, C, A, so each
            // script follows everything it needs, and a dependency reached twice stays at its
            // first position because AddSimpleLib skips known paths.
            if (library.depends == null || library.depends.Length == 0)
            {
                AddSimpleLib(library);
                return;
            }

            List<IJsLibrary> parents = GetAllChillds(library);
            for (int i = 0; i < parents.Count; i++)
                AddSimpleLib(parents[i]);
        }

        /// <summary>
        /// Vrací vložené knihovny z registru.
        /// </summary>
        /// <returns></returns>
        internal string[] GetJsLibs()
        {
            if (this._jsLibs == null)
                return null;
            return this._jsLibs.ToArray();
        }		
        [HasTest("T1")]
        protected static List<IJsLibrary> GetAllChillds(IJsLibrary library)
        {
            List<IJsLibrary> childs = new List<IJsLibrary>();
            List<IJsLibrary> parents = new List<IJsLibrary>();
            parents.Add(library);
            childs.Add(library);
            // Builds a depth-first list starting with the library itself, then reverses it so
            // dependencies come first.
            PopulateChilds(parents, childs);
            childs.Reverse();
            return childs;
        }

        protected static void PopulateChilds(List<IJsLibrary> parents, List<IJsLibrary> childs)
        {
            IJsLibrary lib = parents[parents.Count - 1];
            // parents is the chain from the root down to lib, used as a stack for cycle detection.
            if (lib.depends == null || lib.depends.Length == 0) return;

            List<IJsLibrary> lds = new List<IJsLibrary>(lib.depends);
            // Dependencies are visited in reverse so that, after the final reversal, they load in
            // declared order: [B, C] is visited C, B and ends up B, C.
            lds.Reverse();

            foreach (IJsLibrary l in lds)
            {
                // Null entries in a depends array are skipped.
                if (l == null) continue;
                // Only ancestors on the current chain are checked, so a library reached through
                // two separate branches is allowed, while a repeat among ancestors throws
                // ArgumentException.
                foreach (IJsLibrary p in parents)
                    if (IsSame(p, l))
                        throw new ArgumentException(string.Format("IJsLibrary {0} is part of cyclic dependens.", l.path));
                childs.Add(l);
                parents.Add(l);
                PopulateChilds(parents, childs);
                // Pops l off the chain after its subtree is done, keeping parents equal to the
                // path back to the root.
                parents.RemoveAt(parents.Count - 1);
            }
        }

        protected static bool IsSame(IJsLibrary a, IJsLibrary b)
        {
            // Two libraries match only when both paths are non-null and equal ignoring case, so
            // libraries without paths never count as a cycle.
            return (a.path != null && b.path != null)
                && Strings.Compare(a.path, b.path, Case.Insenzitive);
        }

        /// <summary>
        /// Vloží Knihovnu do registru.
        /// </summary>
        /// <param name="alias"></param>
        /// <param name="ns"></param>
        internal void AddNamespace(string alias, string ns)
        {
            if (PageUtils.IsAjax)
                throw new JsException("Unallowed js namespace registration in ajax request.");
            if (this._jsNamespaces == null)
                this._jsNamespaces = new List<JsNamespace>();
            // Aliases are compared with ordinal equality; the first registration of an alias wins
            // and later namespace names for it are ignored.
            if (this._jsNamespaces.Exists(delegate(JsNamespace i) { return i.alias == alias; })) return;
            JsNamespace ns2 = new JsNamespace();
            ns2.alias = alias;
            ns2.namespaceName = ns;
            this._jsNamespaces.Add(ns2);
        }

        private class JsNamespace : IJsRegistrableCode
        {
            public string alias { get; set; }
            public string namespaceName { get; set; }

            #region IJsRegistrableCode Members

            public string GetDeclaration()
            {
                // Declaration text comes from JsUtils.MakeDeclaration with the alias as name and
                // the namespace as value.
                return JsUtils.MakeDeclaration(alias, namespaceName);
            }

            #endregion
        }

        #endregion methods for registry
    }

}
