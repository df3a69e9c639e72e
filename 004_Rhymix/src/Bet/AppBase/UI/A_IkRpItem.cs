/*
 * An image-tag item built on RpItem that renders with no content. appSrc writes the src attribute
 * with the application path put in front, and height and width are stored as attributes.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI {
    public abstract class A_IkRpItem : RpItem {
        public string appSrc {
            set {
                string prefix = "";
                // At the site root no prefix is added. Otherwise the path is lowercased and
                // prepended: ApplicationPath "/App" with value "/img/a.png" gives
                // "/app/img/a.png".
                if(HttpContext.Current.Request.ApplicationPath != "/")
                    prefix = HttpContext.Current.Request.ApplicationPath.ToLower();
                this.setAtt("src", prefix + value);
            }
        }

        public A_IkRpItem() {
            tag = "img";
            noContent = true; 
        }

        // -- atts
        public int height {
            get { return Conv.ToInt(getAtt("height")); }
            set { setAtt("height", value.ToString()); }
        }
        public int width {
            get { return Conv.ToInt(getAtt("width")); }
            set { setAtt("width", value.ToString()); }
        }
    }
}
