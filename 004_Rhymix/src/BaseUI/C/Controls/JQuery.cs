/*
 * Registers a jQuery script bundle at Load: the UI core bundle for UiCore, otherwise the main
 * bundle, which also covers None.
 */
using System;

namespace Bet.AppBase.UI {
    public class JQuery : JsTag {


        public enum LibName {

            None,

            UiCore
        }

        public LibName jsLib { get; set; }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);

            if (jsLib == LibName.UiCore) {
                JsLibs.JQuery.UiCore.Register();
                return;
            }

            JsLibs.JQuery.Main.Register();
        }


    }
}
