/*
 * Renders a small inline help marker and, when help text exists, a hidden balloon div queued for
 * the end of the page. Compose runs at Init and fixes baloonID. Render later writes the span with
 * that id, so span helpIcon-N and div helpBaloon-N share the same suffix. The script library is
 * registered only when a balloon is produced, while the init call is queued for every non-AJAX
 * request.
 */
using System;



using GalviRen;

namespace Bet.AppBase.UI {
    public class HelpIcon : System.Web.UI.Control {

        public string textSrc { get; set; } // samostatny
        [Obsolete ("pouzij vlastnost textSrc")]
        public string src { get { return textSrc; } set { textSrc = value; } } // zpetna kompatibilita

        public string text { get; set; } // samostatny

        public string iconText { get; set; } // samostatny
        public string iconTextSrc { get; set; } // samostatny
        [Obsolete("pouzij vlastnost iconTextSrc")]
        public string iconSrc { get { return iconTextSrc; } set { iconTextSrc = value; } } // zpetna kompatibilita

        public int baloonID { get; set; }
        public string baloonClass { get; set; }

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            Compose();
        }

        protected void Compose() {
            if (baloonID == 0) {
                // A zero id is replaced by a per-request counter kept in HttpContext.Items. The
                // first auto-numbered icon gets 1, the next gets 2, and so on, so the ids stay
                // distinct within one response. An id set explicitly skips the counter.
                baloonID = Conv.ToInt(System.Web.HttpContext.Current.Items["CxHelpInx"]) + 1;
                System.Web.HttpContext.Current.Items["CxHelpInx"] = baloonID;
            }
            var helpText = ComposeText();
            if (Strings.NotNullOrEmpty(helpText)) {
                var css = new CssAttribute();
                css.Add("helpBaloon");
                if (!Strings.IsNullEmptyOrWhite(baloonClass)) css.Add(baloonClass);
                RenderUtils.RegisterEndingHtmlCode("<div class=\"{2}\" id=\"helpBaloon-{0}\" style=\"display:none\">{1}</div>",baloonID, helpText, css.GetValue());
                if (!PageUtils.IsAjax && !PageUtils.omitControlJsLibs) {
                    JsUtils.RegisterJsLib(JsLibs.Controls.ControlsMain);
                }
            }
        }

        protected virtual string ComposeText() {
            var result = text;
            // A non-empty textSrc overrides text, and its lookup result is used in place of the
            // inline text.
            if (Strings.NotNullOrEmpty(textSrc)) result = Texts.GetOpt(textSrc);
            return result;
        }

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            if (!PageUtils.IsAjax) JsUtils.OnLoadOnce("BetJs.Controls.Help.Ini();");
        }

        protected override void Render(System.Web.UI.HtmlTextWriter w) {
            w.Write("<span");
            w.Write(" class=\"helpIcon\" id=\"helpIcon-{0}\"",baloonID);
            w.Write(" >");
            // Falls back to "(?)". A non-blank lookup of iconTextSrc then overrides either the
            // given or the default text.
            if (this.iconText == null || this.iconText == "") this.iconText = "(?)";
            if (this.iconTextSrc != null) {
                var x = Texts.GetOpt(this.iconTextSrc);
                if (!Strings.IsNullEmptyOrWhite(x)) this.iconText = x;
            }
            w.Write(this.iconText);
            w.Write("</span>");
        }

    }
}
