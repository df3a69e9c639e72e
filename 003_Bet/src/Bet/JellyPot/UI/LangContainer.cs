/*
 * A container that shows its content only for chosen languages and can declare a language for the
 * controls inside it through lang, which LangControlUtils reads. In Debug mode both attributes are
 * first checked against the defined languages; then forLang decides visibility.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using GalviRen;
using System.Web;
using Bet.AppBase;

namespace Bet.JellyPot.UI {
    public class LangContainer : BaseElem, ILangContainer, ILangPlainContainer, INamingContainer {
        #region ILangContainer Members

        public string lang {
            get;
            set;
        }
        #endregion

        #region ILangForContainer Members

        public string forLang {
            get;
            set;
        }
        #endregion

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            if (Glob.runMode == RunMode.Debug) {
                //vybereme jazyky
                if (!lang.IsNullOrEmpty()) {
                    // Apart from defined language names, only the exact spellings "empty" and
                    // "current" pass here.
                    bool bGood =
                        lang == "empty" ||
                        lang == "current" ||
                        LangDefinition.Get(lang) != null;

                    if (bGood == false) throw new CmsException("V controlu LangContainer je v atributu lang uveden neexistující jazyk {0}.", lang);
                }
                if (!forLang.IsNullOrEmpty()) {
                    // All undefined names are gathered so that one exception lists them together,
                    // such as "xx, yy".
                    List<string> nvLangs = new List<string>();
                    string[] xx = forLang.SplitAndTrim(",");
                    foreach (string x in xx) {
                        if (LangDefinition.Get(x) == null) nvLangs.Add(x);
                    }
                    if (nvLangs.Count > 0) throw new CmsException("V controlu LangContainer je v atributu forLang uveden neexistující jazyk {0}.", Strings.Join(", ", nvLangs.ToArray()));
                }
            }

            if (!forLang.IsNullOrEmpty()) {
                string[] xx = forLang.SplitAndTrim(",");
                bool bShow = false;
                // The language comes from the naming containers above this control. Its own lang
                // attribute is not consulted, because the wrapper used by GetLangForControl is not
                // a plain container.
                string l = LangControlUtils.GetLangForControl(this).name;
                foreach (string x in xx) {
                    // Names are compared exactly; with forLang="cs,en" the content stays visible
                    // only when that language is cs or en.
                    if (x == l) {
                        bShow = true;
                        break;
                    }
                }
                this.Visible = bShow;
            }
        }
    }
}
