/*
 * Invisible page control that turns off page caching on load and then sets up client-side dialog
 * sizing. On the first request it queues BetJs.Dialogs.DialogIni with a computed outer width and
 * height, and on postbacks it queues DialogReIni instead. When asTest is set, it stops right after
 * the caching step. Render writes nothing.
 */
using System;

using GalviRen;
using System.Web.UI;
using System.Web;

namespace Bet.AppBase.UI
{
    public class Dialog : Control
    {
        public int w { get; set; }
        public int h { get; set; }
        public bool zmensovat { get; set; }
        /// <summary>
        /// Není určen k běžnému použití. Jen testování.
        /// </summary>
        public bool asTest { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            PageUtils.Expires();

            if (asTest) return;

            if (Browser.isIE) { JsUtils.RegisterPageEvent("onresize", "BetJs.Dialogs.Resize();"); }

            int wChrome = 0, hChrome = 0;
            if (Browser.isIE)
            {
                wChrome = 16;
            }
            else if (Browser.isChrome)
            {
                wChrome = 14;
            }
            else
                wChrome = 12;

            // The browser-specific frame width plus 12 is added to the requested width. For
            // example, w=400 in Chrome gives 400+14+12=426. A zero or negative w sends 0.
            wChrome = w > 0 ? w + wChrome + 12 : 0;
            // hChrome is still 0 here, so h=300 gives 351.
            hChrome = h > 0 ? h + hChrome + 51 : 0;
            if (!Page.IsPostBack)
            {
                if (zmensovat) { JsUtils.OnDocumentReady("BetJs.Dialogs.DialogIni({0},{1},1);", wChrome, hChrome); }
                else { JsUtils.OnDocumentReady("BetJs.Dialogs.DialogIni({0},{1});", wChrome, hChrome); }
            }
            else
            {
                JsUtils.OnDocumentReady("BetJs.Dialogs.DialogReIni();");
            }
        }
        protected override void Render(HtmlTextWriter w)
        {
        }
    }
}
