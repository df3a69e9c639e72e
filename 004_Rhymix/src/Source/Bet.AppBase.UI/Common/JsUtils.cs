/*
 * Collects the JavaScript, CSS and raw HTML a page needs while a request runs, so they can be
 * written out later in the right place. Most methods only forward to JsRegistry.Current, often
 * after turning a path, value or format string into a registry object. Page events (onload,
 * onunload and others) and form-submit handlers are kept in HttpContext.Current.Items, so that
 * state lasts for one request. Submit handlers take a fixed route: OnSubmit and OnSubmitLast build
 * an ordered list, CalcOnSubmitEvents folds it into one return statement, and
 * PopulateOnSubmitEvents reads that result, which is only allowed after the calculation. ForgetAll
 * resets the registry, the page events and the pending submit list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using GalviRen;
using System.IO;
using System.Web.UI.WebControls;
using System.Web.UI;
using Bet.AppBase;


namespace Bet.AppBase.UI
{
    /// <summary>
    /// Registruje Javascriptové zdroje na stránku pro pozdější vložení do stránky na správné místo.
    /// </summary>
    public static class JsUtils
    {
        /// <summary>
        /// Inserts the version before the file extension and keeps a ".min" marker attached to the
        /// extension. Example: "js/app.min.js" with "42" gives extension ".js" and name
        /// "js/app.min". The ".min" check then widens the extension to ".min.js" and the name to
        /// "js/app", so the result is "js/app_42.min.js". Plain "app.js" gives "app_42.js".
        /// </summary>
        [HasTest("TAddVersionNumber")]
        internal static string AddVersionNumber(string path, string versionNumber)
        {
            // With no path or no version there is nothing to combine, so the input comes back
            // unchanged, null included.
            if (Strings.IsNullOrEmpty(path) || Strings.IsNullOrEmpty(versionNumber))
            {
                return path;
            }

            string extension = System.IO.Path.GetExtension(path);
            string name = Strings.RemoveSuffix(path, extension);

            // The check ignores case, so "App.MIN.js" is also treated as minified. It takes the
            // second extension from the name and builds the base name again from the full path.
            if (name.EndsWith_ext(".min", Case.Insenzitive))
            {
                extension = System.IO.Path.GetExtension(name) + extension;
                name = Strings.RemoveSuffix(path, extension);
            }

            path = name + "_" + versionNumber + extension;
            return path;
        }

        /// <summary>
        /// Kontext ma byt zachovan i po resetu Javascriptoveho kontextu. Vztahuje se na
        /// registraci Javascriptovych eventu (OnSubmit, RegisterJsEvent...)
        /// </summary>
        public static bool preserveOnSubmitEvents
        {
            // Stored per request in HttpContext.Items, so every request starts without the value.
            // It is read through Conv.ToBool, which also covers the case where it was never set.
            get
            {
                return Conv.ToBool(HttpContext.Current.Items["GalviRen.JsOnSubmitPreserve"]);
            }
            set
            {
                HttpContext.Current.Items["GalviRen.JsOnSubmitPreserve"] = value;
            }
        }

        /// <summary>
        /// A plain static property, so unlike the Items-based state it is shared by all requests in
        /// the application.
        /// </summary>
        public static string versionNumber { get; set; }

        /// <summary>
        /// Clears the registry, the page-event collection and the pending onsubmit list. It does
        /// not touch an onsubmit code already stored by CalcOnSubmitEvents or the preserve flag.
        /// </summary>
        public static void ForgetAll()
        {
            JsRegistry.Forget();
            HttpContext.Current.Items["GalviRen.JsRegisterPageEvent"] = null;
            HttpContext.Current.Items["GalviRen.JsOnSubmit"] = null;
        }

        public static bool IsScripts()
        {
            return JsRegistry.IsExists();
        }

        /// <summary>
        /// Resolves the name against the directory of the control's template, then passes the
        /// combined path through UrlUtils.AdjustAppPath. Dependencies are passed explicitly as
        /// null.
        /// </summary>
        public static void RegisterJsLib(System.Web.UI.Control c, string name)
        {
            string path = PathUtils.CombineS(c.TemplateSourceDirectory, name);
            path = UrlUtils.AdjustAppPath(path);
            JsRegistry.Current.AddLib(path, null);
        }

        public static void RegisterJsLib(System.Web.UI.Control c, string name, params IJsLibrary[] dependes)
        {
            string path = PathUtils.CombineS(c.TemplateSourceDirectory, name);
            path = UrlUtils.AdjustAppPath(path);
            JsRegistry.Current.AddLib(path, dependes);
        }

        /// <summary>
        /// Same resolution as the name-only overload, with an extra relative folder placed between
        /// the template directory and the file name.
        /// </summary>
        public static void RegisterJsLib(System.Web.UI.Control c, string relativePath, string name)
        {
            string path = PathUtils.CombineS(c.TemplateSourceDirectory, relativePath, name);
            path = UrlUtils.AdjustAppPath(path);
            JsRegistry.Current.AddLib(path);
        }

        public static void RegisterJsLib(System.Web.UI.Control c, string relativePath, string name, params IJsLibrary[] dependes)
        {
            string path = PathUtils.CombineS(c.TemplateSourceDirectory, relativePath, name);
            path = UrlUtils.AdjustAppPath(path);
            JsRegistry.Current.AddLib(path, dependes);
        }

        /// <summary>
        /// Unlike the control-based overloads, the path is handed to the registry exactly as given,
        /// with no template directory and no AdjustAppPath.
        /// </summary>
        public static void RegisterJsLib(string path)
        {
            JsRegistry.Current.AddLib(path);
        }

        public static void RegisterJsLib(string path, params IJsLibrary[] dependes)
        {
            JsRegistry.Current.AddLib(path, dependes);
        }

        public static void RegisterJsLib(IJsLibrary library)
        {
            JsRegistry.Current.AddLib(library);
        }

        public static void RegisterJsNamespace(string alias, string ns)
        {
            JsRegistry.Current.AddNamespace(alias, ns);
        }

        /// <summary>
        /// The string overloads only wrap the path, optionally with a media value, in a
        /// CssSimpleFile. Registration itself happens in the ICssFile overload.
        /// </summary>
        public static void RegisterCssFile(string path)
        {
            RegisterCssFile(new CssSimpleFile(path));
        }

        public static void RegisterCssFile(string path, string media)
        {
            RegisterCssFile(new CssSimpleFile(path, media));
        }

        public static void RegisterCssFile(ICssFile f)
        {
            JsRegistry.Current.AddStyle(f);
        }

        /// <summary>
        /// Wraps inline CSS text in CssSimpleCode and registers it through the ICssCode overload.
        /// </summary>
        public static void RegisterCssCode(string code)
        {
            RegisterCssCode(new CssSimpleCode(code));
        }

        public static void RegisterCssCode(ICssCode c)
        {
            JsRegistry.Current.AddStyle(c);
        }

        /// <summary>
        /// The HTML fragment goes to the registry as an unchanged string.
        /// </summary>
        public static void RegisteHtmlCode(string code)
        {
            JsRegistry.Current.AddHtml(code);
        }


        public static void RegisterJs(string jsCode)
        {
            JsRegistry.Current.AddJsCode(new JsRawCode(jsCode));
        }

        /// <summary>
        /// The code goes through string.Format, so literal JavaScript braces must be written
        /// doubled ({{ and }}). Unbalanced braces raise a FormatException before anything is
        /// registered.
        /// </summary>
        public static void RegisterJs(string jsCode, params object[] args)
        {
            JsRegistry.Current.AddJsCode(new JsRawCode(string.Format(jsCode, args)));
        }

        internal static void RegisterJs(IJsRegistrableCode jsCode)
        {
            JsRegistry.Current.AddJsCode(jsCode);
        }

        /// <summary>
        /// Registers code under a key. What happens when the same key is registered again is
        /// decided by JsRegistry.AddJsCode.
        /// </summary>
        public static void RegisterNamedJs(string name, string jsCode)
        {
            JsRegistry.Current.AddJsCode(name, new JsRawCode(jsCode));
        }

        public static void RegisterNamedJs(string name, string jsCode, params object[] args)
        {
            JsRegistry.Current.AddJsCode(name, new JsRawCode(string.Format(jsCode, args)));
        }

        internal static void RegisterNamedJs(string name, IJsRegistrableCode jsCode)
        {
            JsRegistry.Current.AddJsCode(name, jsCode);
        }

        /// <summary>
        /// Marked obsolete with error set to true, so any call from other code fails to compile.
        /// OnDocumentReady does the same registration.
        /// </summary>
        [Obsolete("Use method OnDocumentReady instead.", true)]
        public static void RegisterJQReady(string jsCode)
        {
            JsRegistry.Current.AddDocumentReady(jsCode);
        }

        [Obsolete("Use method OnDocumentReady instead.", true)]
        public static void RegisterJQReady(string jsCode, params object[] args)
        {
            RegisterJQReady(string.Format(jsCode, args));
        }

        public static void OnDocumentReady(string jsCode)
        {
            JsRegistry.Current.AddDocumentReady(jsCode);
        }

        /// <summary>
        /// Formats with string.Format before registering, so literal braces in the script must be
        /// doubled.
        /// </summary>
        public static void OnDocumentReady(string jsCode, params object[] args)
        {
            JsRegistry.Current.AddDocumentReady(string.Format(jsCode, args));
        }

        /// <summary>
        /// Builds one JavaScript statement for a name and an already rendered value. A null name
        /// returns the bare value with no statement around it.
        /// </summary>
        [HasTest("T4")]
        internal static string MakeDeclaration(string name, string value)
        {
            if (name == null)
            {
                return value;
            }

            // A dotted name such as "app.config" is a property path, and "var app.config" is not
            // valid JavaScript, so a plain assignment is written: "app.config = 1;".
            if (name.Contains("."))
            {
                return string.Format("{0} = {1};", name, value);
            }

            // A simple name gets a declaration, for example "x" and "5" give "var x = 5;".
            return string.Format("var {0} = {1};", name, value);
        }

        public static void RegisterJsVariable(string name, bool value)
        {
            RegisterJs(new JsPair(name, value));
        }

        public static void RegisterJsVariable(string name, int value)
        {
            RegisterJs(new JsPair(name, value));
        }

        public static void RegisterJsVariable(string name, int? value)
        {
            RegisterJs(new JsPair(name, value));
        }

        public static void RegisterJsVariable(string name, long value)
        {
            RegisterJs(new JsPair(name, value));
        }

        public static void RegisterJsVariable(string name, decimal value)
        {
            RegisterJs(new JsPair(name, value));
        }

        public static void RegisterJsVariable(string name, decimal? value)
        {
            RegisterJs(new JsPair(name, value));
        }

        public static void RegisterJsVariable(string name, string value)
        {
            RegisterJs(new JsPair(name, value));
        }

        public static void RegisterJsVariable(string name, JsFunction f)
        {
            RegisterJs(new JsPairForFunction(name, f));
        }

        /// <summary>
        /// Emits a bare "var name;" as raw code. The name is inserted without any checks.
        /// </summary>
        public static void RegisterJsVariable(string name)
        {
            RegisterJs(string.Format("var {0};", name));
        }

        /// <summary>
        /// Each Once overload registers under the key "abvar" plus the variable name. Repeated
        /// calls for the same variable therefore reach AddJsCode with the same key, while the plain
        /// RegisterJsVariable overloads use no key.
        /// </summary>
        public static void RegisterJsVariableOnce(string name, bool value)
        {
            RegisterNamedJs("abvar" + name, new JsPair(name, value));
        }

        public static void RegisterJsVariableOnce(string name, int value)
        {
            RegisterNamedJs("abvar" + name, new JsPair(name, value));
        }

        public static void RegisterJsVariableOnce(string name, long value)
        {
            RegisterNamedJs("abvar" + name, new JsPair(name, value));
        }

        public static void RegisterJsVariableOnce(string name, decimal value)
        {
            RegisterNamedJs("abvar" + name, new JsPair(name, value));
        }

        public static void RegisterJsVariableOnce(string name, string value)
        {
            RegisterNamedJs("abvar" + name, new JsPair(name, value));
        }

        /// <summary>
        /// Goes through the public string overload of RegisterNamedJs, which wraps the text in
        /// JsRawCode.
        /// </summary>
        public static void RegisterJsVariableOnce(string name)
        {
            RegisterNamedJs("abvar" + name, string.Format("var {0};", name));
        }

        [Obsolete("use RegisterJsVariable", true)]
        public static void RegisterVariableDeclaration(string name)
        {
            RegisterJs(string.Format("var {0};", name));
        }

        /// <summary>
        /// The array overloads build a JsPair from the whole array and register it without a name,
        /// like the scalar overloads.
        /// </summary>
        public static void RegisterJsVariable(string name, bool[] arr)
        {
            RegisterJs(new JsPair(name, arr));
        }

        public static void RegisterJsVariable(string name, int[] arr)
        {
            RegisterJs(new JsPair(name, arr));
        }

        public static void RegisterJsVariable(string name, int?[] arr)
        {
            RegisterJs(new JsPair(name, arr));
        }

        public static void RegisterJsVariable(string name, long[] arr)
        {
            RegisterJs(new JsPair(name, arr));
        }

        public static void RegisterJsVariable(string name, decimal[] arr)
        {
            RegisterJs(new JsPair(name, arr));
        }

        public static void RegisterJsVariable(string name, decimal?[] arr)
        {
            RegisterJs(new JsPair(name, arr));
        }

        public static void RegisterJsVariable(string name, string[] arr)
        {
            RegisterJs(new JsPair(name, arr));
        }


        /// <summary>
        /// JsObject and JsValue values are passed to JsPair as they are, so how they render is
        /// decided there.
        /// </summary>
        public static void RegisterJsVariable(string name, JsObject jso)
        {
            RegisterJs(new JsPair(name, jso));
        }

        public static void RegisterJsVariable(string name, JsObject[] jsos)
        {
            RegisterJs(new JsPair(name, jsos));
        }

        public static void RegisterJsVariable(string name, JsValue jsv)
        {
            RegisterJs(new JsPair(name, jsv));
        }

        public static void RegisterJsVariable(string name, JsValue[] jsvs)
        {
            RegisterJs(new JsPair(name, jsvs));
        }



        /// <summary>
        /// Array variants of the Once registration, keyed by "abvar" plus the name like the scalar
        /// ones.
        /// </summary>
        public static void RegisterJsVariableOnce(string name, bool[] arr)
        {
            RegisterNamedJs("abvar" + name, new JsPair(name, arr));
        }

        public static void RegisterJsVariableOnce(string name, int[] arr)
        {
            RegisterNamedJs("abvar" + name, new JsPair(name, arr));
        }

        public static void RegisterJsVariableOnce(string name, long[] arr)
        {
            RegisterNamedJs("abvar" + name, new JsPair(name, arr));
        }

        public static void RegisterJsVariableOnce(string name, decimal[] arr)
        {
            RegisterNamedJs("abvar" + name, new JsPair(name, arr));
        }

        public static void RegisterJsVariableOnce(string name, string[] arr)
        {
            RegisterNamedJs("abvar" + name, new JsPair(name, arr));
        }


        public static void RegisterJsVariableOnce(string name, JsObject jso)
        {
            RegisterNamedJs("abvar" + name, new JsPair(name, jso));
        }

        public static void RegisterJsVariableOnce(string name, JsObject[] jsos)
        {
            RegisterNamedJs("abvar" + name, new JsPair(name, jsos));
        }

        public static void RegisterJsVariableOnce(string name, JsValue jsv)
        {
            RegisterNamedJs("abvar" + name, new JsPair(name, jsv));
        }

        public static void RegisterJsVariableOnce(string name, JsValue[] jsvs)
        {
            RegisterNamedJs("abvar" + name, new JsPair(name, jsvs));
        }


        /// <summary>
        /// Da JS kod na udalost onLoad
        /// </summary>
        public static void OnLoad(string jsCode, params object[] args)
        {
            // Adds the code with Normal priority to the per-request event collection. The format
            // arguments are passed on unformatted for the collection to apply.
            CurrentEvents.Add("onload", JsPriority.Normal, jsCode, args);
        }

        public static void OnLoadOnce(string jsCode, params object[] args)
        {
            // Uses AddOnce instead of Add, so handling of repeated code is left to the collection.
            CurrentEvents.AddOnce("onload", JsPriority.Normal, jsCode, args);
        }

        /// <summary>
        /// Da JS kod na udalost onLoad
        /// </summary>
        public static void OnLoad(JsPriority priority, string jsCode, params object[] args)
        {
            // The priority is passed to the collection, which uses it to order the handlers of one
            // event.
            CurrentEvents.Add("onload", priority, jsCode, args);
        }

        /// <summary>
        /// Da JS kod na udalost onUnLoad
        /// </summary>
        public static void OnUnload(string jsCode, params object[] args)
        {
            // Same route as OnLoad, under the event name "onunload".
            CurrentEvents.Add("onunload", JsPriority.Normal, jsCode, args);
        }

        /// <summary>
        /// Da JS kod na udalost onUnLoad
        /// </summary>
        public static void OnUnload(JsPriority priority, string jsCode, params object[] args)
        {
            CurrentEvents.Add("onunload", priority, jsCode, args);
        }

        /// <param name="eventName">onload|onunload</param>
        public static void RegisterPageEvent(string eventName, JsPriority priority, string jsCode, params object[] args)
        {
            // The event name is passed through unchecked, so any string becomes its own event key
            // in the collection.
            CurrentEvents.Add(eventName, priority, jsCode, args);
        }

        /// <param name="eventName">onload|onunload</param>
        public static void RegisterPageEvent(string eventName, string jsCode, params object[] args)
        {
            // Shortcut for the priority overload, using Normal priority.
            CurrentEvents.Add(eventName, JsPriority.Normal, jsCode, args);
        }

        /// <summary>
        /// Creates the collection lazily and stores it in the request's Items, so every
        /// registration in one request reaches the same instance.
        /// </summary>
        internal static JsEventRegistrationCol CurrentEvents
        {
            get
            {
                JsEventRegistrationCol h = (JsEventRegistrationCol)HttpContext.Current.Items["GalviRen.JsRegisterPageEvent"];
                if (h == null)
                {
                    h = new JsEventRegistrationCol();
                    HttpContext.Current.Items["GalviRen.JsRegisterPageEvent"] = h;
                }
                return h;
            }
        }

        /// <summary>
        /// Hands the collection over and removes it from Items. It returns null when nothing was
        /// registered or when it was already taken, and a later registration starts a new
        /// collection.
        /// </summary>
        internal static JsEventRegistrationCol PopulatePageEvents()
        {
            JsEventRegistrationCol h = (JsEventRegistrationCol)HttpContext.Current.Items["GalviRen.JsRegisterPageEvent"];
            HttpContext.Current.Items["GalviRen.JsRegisterPageEvent"] = null;
            return h;
        }


        /// <summary>
        /// Registruje JS udalost do udalosti onsubmit elementu form.
        /// Nezavisle na tom, zda je udalost registrovana klasickou cestou nebo pres jQuery
        /// je zajisteno zavolani teto udalosti nejdrive.
        /// </summary>
        public static void OnSubmit(string jsCode)
        {
            OnSubmit(jsCode, false);
        }

        /// <summary>
        /// Registruje JS udalost do udalosti onsubmit elementu form.
        /// Nezavisle na tom, zda je udalost registrovana klasickou cestou nebo pres jQuery
        /// je zajisteno zavolani teto udalosti nejdrive.
        /// </summary>
        public static void OnSubmit(string jsCode, params object[] args)
        {
            // The code is formatted before normalising, so braces inside it must be doubled.
            OnSubmit(string.Format(jsCode, args), false);
        }

        /// <summary>
        /// Registruje JS udalost do udalost onsubmit elementu form.
        /// Nezavisle na tom, zda je udalost registrovana klasickou cestou nebo pres jQuery
        /// je zajisteno zavolani teto udalosti jako posledni.
        /// </summary>
        public static void OnSubmitLast(string jsCode)
        {
            OnSubmit(jsCode, true);
        }

        /// <summary>
        /// Registruje JS udalost do udalost onsubmit elementu form.
        /// Nezavisle na tom, zda je udalost registrovana klasickou cestou nebo pres jQuery
        /// je zajisteno zavolani teto udalosti jako posledni.
        /// </summary>
        public static void OnSubmitLast(string jsCode, params object[] args)
        {
            // Formats first, then appends the handler after all others.
            OnSubmit(string.Format(jsCode, args), true);
        }

        /// <summary>
        /// The list keeps, at index 0, the position where the next "first" handler goes, stored as
        /// a string. Handlers follow from index 1. Example: OnSubmit("a") gives ["2","(a)"];
        /// OnSubmitLast("z") gives ["2","(a)","(z)"]; OnSubmit("b") inserts at 2 and gives
        /// ["3","(a)","(b)","(z)"]. First handlers thus keep their call order and all come before
        /// the last ones.
        /// </summary>
        private static void OnSubmit(string jsCode, bool pridatNaKonec)
        {
            List<string> h = (List<string>)HttpContext.Current.Items["GalviRen.JsOnSubmit"];
            if (h == null)
            {
                h = new List<string>();
                // A new list starts with the insertion index 1, just after the index slot itself.
                h.Add(1.ToString());
            }
            jsCode = jsCode.Trim();
            // A leading "return" is removed (its length is six), so that every handler becomes a
            // bare expression that can be joined with &&.
            if (jsCode.StartsWith_ext("return"))
            {
                jsCode = jsCode.Substring_ext(6, 0).Trim();
            }
            // A trailing semicolon would break the joined expression, so the last character is
            // dropped when it is ";".
            if (jsCode.Substring_ext(-1, 0)==";")
            {
                jsCode = jsCode.Substring_ext(0,-1).Trim();
            }
            // Parentheses keep each expression whole when it is combined with && later, for
            // example "a || b" stays "(a || b)".
            jsCode = "(" + jsCode + ")";
            if (pridatNaKonec)
            {
                h.Add(jsCode);
            }
            else
            {
                // Inserts at the stored index and then moves it forward by one, so the next first
                // handler lands after this one and before any last handler.
                int pos = Conv.ToInt(h[0]);
                h.Insert(pos, jsCode);
                h[0] = (pos + 1).ToString();
            }
            // Writes the list back, which also saves a list created in this call.
            HttpContext.Current.Items["GalviRen.JsOnSubmit"] = h;

        }

        /// <summary>
        /// CalcOnSubmitEvents must run first. While a pending list is still in Items, this throws,
        /// and the message names the JsTag control. Otherwise it returns the stored code, which is
        /// null when no handler was ever calculated.
        /// </summary>
        public static string PopulateOnSubmitEvents()
        {
            if (HttpContext.Current.Items["GalviRen.JsOnSubmit"] != null)
            {
                throw new Exception("Js kod udalosti OnSumbit nebyl dosud spocitan (zkontrolujte, zda stranka obsahuje control JsTag)");
            }
            return (string)HttpContext.Current.Items["GalviRen.JsOnSubmitCode"];
        }

        /// <summary>
        /// Turns the pending list into one statement for the form's onsubmit. With two or more
        /// handlers, a helper function joins them with &amp;&amp; and the statement calls it. A
        /// single handler is returned directly.
        /// </summary>
        public static void CalcOnSubmitEvents()
        {
            string jsCode = null;

            List<string> h = (List<string>)HttpContext.Current.Items["GalviRen.JsOnSubmit"];

            if (h!=null)
            {
                // A count above 2 means the index slot plus at least two handlers.
                if (h.Count > 2)
                {
                    // Drops the index slot and keeps all handlers. ["3","(a)","(b)"] becomes
                    // ["(a)","(b)"].
                    h = h.GetRange(1, h.Count - 1);

                    // The helper is registered as ordinary page script and returns "(a) && (b)".
                    // Because && short-circuits, a later handler runs only when every earlier one
                    // returned a truthy value.
                    JsUtils.RegisterJs("function gnrJsutilsOnsubmit() { return " + string.Join(" && ", h.ToArray())
                        +"; } ");

                    jsCode = "return gnrJsutilsOnsubmit();";
                }
                else if (h.Count == 2)
                {
                    // One handler is used inline, for example "return (a)", with no helper
                    // function.
                    jsCode = "return " + h[1];
                }
            }

            // to se da jen jednou
            HttpContext.Current.Items["GalviRen.JsOnSubmit"] = null;

            // The pending list was cleared just above, which lets PopulateOnSubmitEvents proceed.
            // The code is stored only when one was built, so a call that finds no handlers leaves
            // any earlier stored value in place.
            if (jsCode != null)
            {
                HttpContext.Current.Items["GalviRen.JsOnSubmitCode"] = jsCode;
            }
        }
    }
}
