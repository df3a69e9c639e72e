/*
 * Outputs the current JsRegistry as a JSON object inside a div with class jsonData. Registering
 * libraries or stylesheets, or any code item that is not a JsPair, raises JsException. Registered
 * HTML is not output here.
 */
using System.Web.UI;

using GalviRen;

namespace Bet.AppBase.UI {
    public class JsonTag:Control {
        public bool compress { get; set; }

        public JsonTag() {
            // Compression stays on unless it is turned off; the flag goes straight to
            // Json.ToString.
            this.compress = true;
        }

        protected override void Render(HtmlTextWriter w) {
            // Pokud neexistuje registrátor js, yde o nepovolené použití
            if(JsRegistry.IsExists()==false){
                return;
            }
            
            // Nesmí se vkládat žádné jsLibs a styly.
            var jsLibs = JsRegistry.Current.GetJsLibs();
            if (jsLibs != null) {
                // The message lists every registered library, joined by commas.
                throw new JsException("Při použití JSON controlu nelze registrovat knihovny. Registrované knihovny: {0}",  Strings.Join(", ", jsLibs));
            }
            if(JsRegistry.Current.GetCss()!=null){
                throw new JsException("Při použití JSON controlu nelze registrovat soubory se styly.");
            }

            // Jsou tam nějaké JS?
            var jsCodes = JsRegistry.Current.GetJsCodes();
            if (jsCodes != null) {
                // Pokud ano, vkládá se buď tabulka nebo seznam.
                Json list = new Json();
                foreach (var item in jsCodes) {
                    if (item is JsPair) {
                        var pair = (JsPair)item;
                        // Each pair becomes one entry of the object under its key.
                        list[pair.key] =  pair.value;
                        continue;
                    }

                    throw new JsException("Při použití JSON controlu nelze registrovat objekt typu {0}.", item.GetType()); // Neznámý typ skriptu
                }

                w.Write("<div class=\"jsonData\">");
                w.Write(list.ToString(compress));
                w.Write("</div>");
            }

            // "Zavírání"
            JsRegistry.Forget();
        }
    }
}
