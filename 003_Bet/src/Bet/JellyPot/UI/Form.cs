/*
 * Renders an HTML form element whose attributes are kept through getAtt and setAtt, with the
 * method defaulting to get. Before rendering, HrefUtils turns the action into a full URL. An empty
 * action therefore targets the request's original URL, adjusted for application path and language.
 */
using System.Web.UI;
using GalviRen;
using System.Web;
using Bet.AppBase;

namespace Bet.JellyPot.UI {
    public class Form : BaseElem, ILinkControl {

        public string method {
            get { return getAtt("method"); }
            set { setAtt("method",value); }
        }

        public string name {
            get { return getAtt("name"); }
            set { setAtt("name", value); }
        }

        public string action {
            get { return getAtt("action"); }
            set { setAtt("action", value); }
        }

        public string target {
            get { return getAtt("target"); }
            set { setAtt("target", value); }
        }

        public string enctype {
            get { return getAtt("enctype"); }
            set { setAtt("enctype", value); }
        }

        public string accept {
            get { return getAtt("accept"); }
            set { setAtt("accept", value); }
        }

        public string onsubmit {
            get { return getAtt("onsubmit"); }
            set { setAtt("onsubmit", value); }
        }

        public string onreset {
            get { return getAtt("onreset"); }
            set { setAtt("onreset", value); }
        }


        #region ILinkControl
        /// <summary>
        /// Read by HrefUtils: when true, the app path or the language part of an absolute action is
        /// kept as written.
        /// </summary>
        public bool preservePath { get; set; }
		public bool preserveLangDir { get; set; }
        #endregion

        public Form()
            : base() {
            _tag = "form";
			method = "get";
        }

        protected override void Render(HtmlTextWriter w) {
            Url url = HrefUtils.CalculateHrefEvenEmpty(this, action);
            // The computed URL replaces the action attribute itself, so base.Render writes the
            // resolved value.
            action = url.fullUrl;
            base.Render(w);
        }


    }



}
