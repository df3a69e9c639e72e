/*
 * Renders the value of a named field as a hyperlink, adding a default protocol when the value has
 * none. The constructor sets defaultProtocol to "http". An empty value produces a span with the
 * target attribute cleared. When no child controls are given, the value itself becomes the visible
 * link text.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Bet.AppBase.UI;
using Bet.AppBase;
using GalviRen;

namespace Bet.JellyPot.UI {
    /// <summary>
    /// Summary description for WebLink
    /// </summary>
    public class WebLink : BaseContainerable, IContainerable {

        public bool preserveProtocol { get; set; }
        public string defaultProtocol { get; set; }

        public WebLink() {
            this.defaultProtocol = "http";
        }

        public string field { get; set; }
        public string target { get { return getAtt("target"); } set { setAtt("target", value); } }

        protected override void SetContent() {
            if (Strings.IsNullOrEmpty(this.field)) {
                throw new CmsException("Control WebLink must have specified attribute *field*. ({0})", ControlUtils.AspContainer(this));
            }
            if (Glob.runMode == RunMode.Debug) {
                // The defaultProtocol value is checked only in Debug; in other modes any string is
                // used as the prefix exactly as given.
                string[] allow = new string[] { "http", "https", "ftp", "mailto", "file", "soub" }; 
                if (!Arr.Contains(allow, this.defaultProtocol)) {
                    throw new CmsArgumentException("Atribut defaultProtocol controlu WebLink může mít pouze jednu z těchto hodnot: http, https, ftp, mailto, file. Současná hodnota: {0}", defaultProtocol);
                }
            }

            IField f = this.GetField(field);
            string href = f.Value(this.GetLang());
            string value = href;

            if (href != "") {
                if (!this.preserveProtocol && !ContainsProtocol(href)) {
                    if (defaultProtocol == "soub") {
                        href = href.Replace("\\", "/");
                        value = defaultProtocol + "://" + href;

                        if (Browser.isIE) {
                            href = defaultProtocol + "://" + href.Replace(" ", "%2520");
                        } else {
                            href = defaultProtocol + "://" + href.Replace(" ", "%20");
                        }
                    } else {
                        href = defaultProtocol + "://" + href;
                        value = href;
                    }
                }
                this._tag = "a";
                setAtt("href", href);
                
                // Existing child content takes priority; the literal value is added only as
                // fallback link text.
                if (this.Controls.Count == 0) {
                    this.Controls.Add(new LiteralControl(value));
                }
            } else {
                this._tag = "span";
                setAtt("target", "");
            }
        }

        protected bool ContainsProtocol(string href) {
            string[] prots = new string[] { "http://", "https://", "mailto:", "ftp://", "file://", "soub://" };
            foreach (string p in prots) {
                if (href.StartsWith_ext(p, Case.Insenzitive)) {
                    return true;
                }
            }
            return false;
        }
    }
}
