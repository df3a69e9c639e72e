/*
 * Registers one script at Load: an explicit href takes precedence, otherwise the bundle named by
 * jsLib. The enum's first member, Utils, is the default.
 */
using System;


namespace Bet.AppBase.UI {
    public class JsLib : JsTag {

        public enum LibName {
            Utils,
            Browsers,
            DateTime,
            Decimal,
            Tables,
            Dialogs
        }

        public LibName jsLib { get; set; }
        public string href { get; set; }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // The href is prefixed with the application path, and a slash is inserted if missing.
            // For example, "js/a.js" and "/js/a.js" both become AppPath + "/js/a.js".
            if (href != null) {
                string hr;
                if (GalviRen.Strings.StartsWith_ext(href, "/"))
                    hr = Glob.Current.AppPath + href;
                else
                    hr = Glob.Current.AppPath + "/" + href;

                JsUtils.RegisterJsLib(hr);
                return;
            }

            if (jsLib == LibName.Browsers) { JsLibs.Browsers.Register(); return; }
            if (jsLib == LibName.DateTime) { JsLibs.DateTime.Register(); return; }
            if (jsLib == LibName.Decimal) { JsLibs.Decimal.Register(); return; }
            if (jsLib == LibName.Tables) { JsLibs.Tables.Register(); return; }
            if (jsLib == LibName.Utils) { JsLibs.Utils.Register(); return; }
            if (jsLib == LibName.Dialogs) { JsLibs.Dialogs.Register(); return; }
        }


    }
}
