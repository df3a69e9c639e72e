/*
 * Writes everything registered in the current JsRegistry into the page, in this order: script tags
 * for libraries, one inline script holding all code declarations, stylesheets through
 * CssFileUtils, and raw HTML. Submit handlers are calculated first, and Forget is called once all
 * output is written.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Linq;

using GalviRen;

namespace Bet.AppBase.UI {
    public class JsTag:Control {
        protected override void Render(HtmlTextWriter w) {
            // Pokud neexistuje registrátor js, yde o nepovolené použití
            JsUtils.CalcOnSubmitEvents();
            // Without a registry nothing is written and Forget is never reached.
            if(JsRegistry.IsExists()==false){
                return;
            }

            // Vložení js knihoven
            var jsLibs = JsRegistry.Current.GetJsLibs();
            // A null list simply skips its group.
            if (jsLibs != null) foreach (string lib in jsLibs) {
                w.Write("<script type=\"text/javascript\" src=\"{0}\"></script>\r\n", lib);
            }

            // Jsou tam nějaké JS?
            var jsCodes = JsRegistry.Current.GetJsCodes();
            if (jsCodes != null) {
                w.Write("<script type=\"text/javascript\">");
                w.Write(System.Environment.NewLine);

                // Each code item contributes its GetDeclaration text, and the texts are joined by
                // newlines into the single script block.
                string jsstring = Strings.Join(System.Environment.NewLine, jsCodes.Select(item => item.GetDeclaration()).ToArray());
                w.Write(jsstring);
                
                w.Write(System.Environment.NewLine);
                w.Write("</script>");
            }

            // Vložení css
            var cssobjects = JsRegistry.Current.GetCss();
            if (cssobjects != null) {
                foreach(var cssObj in cssobjects){
                    CssFileUtils.Render(w, cssObj);
                }
            }

            // Vložení HTML kódu
            var htmls = JsRegistry.Current.GetHtmls();
            if (htmls != null) foreach (string html in htmls) {
                w.Write(html);
                w.Write(Environment.NewLine);
            }

            // "Zavírání"
            JsRegistry.Forget();
        }
    }
}
