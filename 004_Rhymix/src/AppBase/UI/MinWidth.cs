/*
 * Emits no markup. On load it queues a document-ready call that passes w to the client script.
 */
using System;
using System.Web.UI;

namespace Bet.AppBase.UI {
    public class MinWidth : Control {
        public int w { get; set; }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            JsUtils.OnDocumentReady("BetJs.Dialogs.WindowWidthIni({0});", this.w);
        }

        protected override void Render(HtmlTextWriter w) {
        }
    }
}
