/*
 * Determines the language a control should use. A plain language container uses its own lang
 * attribute; otherwise the nearest enclosing language container or language repeater item decides;
 * otherwise the request language is used.
 */
using System.Web.UI;
using GalviRen;

namespace Bet.JellyPot.UI
{
    public static class LangControlUtils
    {
        #region Implementace
        /// <summary>
        /// Wraps any Control so that it can be passed to GetLang. It exposes only the naming
        /// container, so the control's own lang attribute is never read.
        /// </summary>
        private class LangContainerableControl : ILangContainerable
        {
            protected Control c;
            #region ILangContainerable Members

            public Control NamingContainer
            {
                get { return c.NamingContainer; }
            }

            #endregion

            public LangContainerableControl(Control c)
            {
                this.c = c;
            }
        }
        #endregion

        //najde jazyk pro zadaný control
        public static Language GetLangForControl(Control c)
        {
            return GetLang(new LangContainerableControl(c));
        }


        //najde jazyk pro zadaný control
        public static Language GetLang(this ILangContainerable c)
        {
            // Without any defined languages, every control gets the empty language.
            if (Glob.Lang == Language.Empty) return Glob.Lang; // ochrana pro URL bez vícejazyčnosti

            string lang = null;
            if (c is ILangPlainContainer)
            {
                lang = ((ILangPlainContainer)c).lang;
                if (lang != null && lang != "")
                {
                    // The keywords are case-insensitive: "current" returns the request language
                    // and "empty" the empty language; any other text is looked up by name.
                    if (Strings.Compare(lang, "current", Case.Insenzitive)) return Glob.Lang;
                    if (Strings.Compare(lang, "empty", Case.Insenzitive)) return Language.Empty;
                    return Language.Get(lang);
                }
            }

            // The nearest naming container with a non-empty lang wins, and a LangRepeaterItem met
            // first supplies the language it was bound to.
            for (Control cc = c.NamingContainer; cc != null; cc = cc.NamingContainer)
            {
                if (cc is ILangContainer)
                {
                    lang = ((ILangContainer)cc).lang;
                    if (lang != null && lang != "")
                    {
                        if (Strings.Compare(lang, "current", Case.Insenzitive)) return Glob.Lang;
                        if (Strings.Compare(lang, "empty", Case.Insenzitive)) return Language.Empty;
                        return Language.Get(lang);
                    }
                }
                if (cc is LangRepeaterItem) return (Language)((LangRepeaterItem)cc).DataItem;
            }
            return Glob.Lang;
        }
    }   
}
