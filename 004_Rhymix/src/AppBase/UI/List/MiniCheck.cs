/*
 * Renders a span that acts as a checkbox, with its state carried in a hidden input named ID.
 * OnInit reads the posted value, Render sets the checked or unchecked class and the click script,
 * and RenderEndTag writes the hidden field inside the span.
 */
using GalviRen;
using System;

namespace Bet.AppBase.UI {
    public class MiniCheck : Div {
        public MiniCheck() {
            tag = "span";
            this.AutoPostBack = true;
        }
        public bool Value { get; set; }

        // Hodnoty nad 0 jsou pravda
        public static bool ParseValue(string s) { return Conv.ToInt(s) > 0; }

        /// <summary>
        /// The flag is stored inverted under "disabled", so the getter negates it back.
        /// </summary>
        public bool Enabled { get { return Conv.ToBool(this.ViewState["disabled"]) == false; } set { this.ViewState["disabled"] = !value; } }
        public bool AutoPostBack { get; set; }

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            this.Value = MiniCheck.ParseValue(Page.Request.Form[ID]);
        }

        protected override void Render(System.Web.UI.HtmlTextWriter w) {
            if (Value) {
                CssUtils.AddClass(this, "miniCheckChecked");
            } else {
                CssUtils.AddClass(this, "miniCheckUnchecked");
            }
            // A custom onclick turns off the submit path. It then runs after MiniCheckChange, even
            // when AutoPostBack is set.
            if (AutoPostBack && Strings.IsNullOrEmpty(onclick)) {
                onclick = String.Format("BetJs.Controls.MiniCheckSubmit('{0}');", ID);
            } else {
                onclick = String.Format("BetJs.Controls.MiniCheckChange(this, '{0}');{1}", ID, onclick);
            }
            base.Render(w);
        }

        protected override void RenderEndTag(System.Web.UI.HtmlTextWriter w, string tg) {
            // The hidden field is written as 1 or 0, which ParseValue turns back into true or
            // false on the next request.
            w.Write("<input type=\"hidden\" name=\"{0}\" value=\"{1}\" />", ID, Value ? 1 : 0);
            base.RenderEndTag(w, tg);
        }


    }
}
