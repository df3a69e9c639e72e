/*
 * An RpElem rendered as a span for fMenu. Separators before and after are on by default, and the
 * link class is added on load.
 */
using GalviRen;
using System;

namespace Bet.AppBase.UI {
    // RpElem pro fMenu
    // ##fMenuRpElem
    public class fMenuRpElem : RpElem, fMenuIItem {
        public bool separatorBefore { get; set; }
        public bool separatorAfter { get; set; }

        public fMenuRpElem() {
            tag = "span";
            this.separatorAfter = true;
            this.separatorBefore = true;
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            CssUtils.AddClass(this, "link");
        }
    }
}
