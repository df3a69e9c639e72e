/*
 * Provides three server controls that emit stylesheet and script references. Styles renders its
 * own child markup to a string during load. It passes that text and its media value to JsUtils as
 * a CSS block, then drops the children. StyleLink and ScriptLink are BaseControl tags whose
 * attributes are stored through getAtt/setAtt. Each one works out its URL only at render time and
 * writes it into href or src just before base.Render emits the tag.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Bet.AppBase;
using System.Web.UI.Design;
using System;
using Bet.JellyPot.UI;
using Bet.AppBase.UI;
using CX = Bet.JellyPot.Cx;

namespace Bet.JellyPot.UI
{
    public class Styles : Control
    {

        /// <summary>
        /// css media
        /// </summary>
        public string media
        {
            get;
            set;
        }



        protected override void OnLoad(EventArgs e)
        {
            // The children are rendered into the CSS text here, so this must run before
            // Controls.Clear below empties them.
            String cont = RenderUtils.RenderContent(this);

            JsUtils.RegisterCssCode(new CssSimpleCode(media, cont));

            // Removing the children means the CSS appears only through the registered block and is
            // not also written where the control sits.
            this.Controls.Clear();
        }
    }

    public class StyleLink : BaseControl, ILinkControl, ILangContainerable
    {

        /// <summary>
        /// URL na stylesheet
        /// </summary>
        public string href
        {
            get;
            set;
        }

        public string media
        {
            get
            {
                return getAtt("media");
            }
            set
            {
                setAtt("media", value);
            }
        }

        public string type
        {
            get
            {
                return getAtt("type");
            }
            set
            {
                setAtt("type", value);
            }
        }


        public bool preservePath
        {
            get;
            set;
        }

        public bool preserveLangDir
        {
            get;
            set;
        }

        /// <summary>
        /// The defaults are a self-closing link tag with rel="stylesheet" and media "all". media
        /// and type live in the attribute store, so they are emitted unless overwritten. href is a
        /// plain property and reaches the tag only through Render.
        /// </summary>
        public StyleLink()
        {
            _tag = "link";
            _selfClosing = true;
            preserveLangDir = false;
            media = "all";
            setAtt("rel", "stylesheet");
        }


        protected override void Render(HtmlTextWriter w)
        {
            string h = "";
            // A null or empty href skips URL calculation. The attribute is then still written,
            // with an empty value, through setAttEvenEmpty.
            if (href != null && href != "")
            {
                Url u = HrefUtils.CalculateHrefEvenEmpty(this, href);
                h = u.fullUrl;
            }

            setAttEvenEmpty("href", h);

            base.Render(w);
        }

    }

    public class ScriptLink : BaseControl
    {
        public string src
        {
            get;
            set;
        }

        /// <summary>
        /// href is only another name for src: both read and write the same value.
        /// </summary>
        public string href
        {
            set
            {
                src = value;
            }
            get
            {
                return src;
            }
        }

        public bool preservePath
        {
            get;
            set;
        }

        public string type
        {
            get
            {
                return getAtt("type");
            }

            set
            {
                setAtt("type", value);
            }
        }

        public bool async
        {
            // async counts as on whenever the attribute holds non-empty text. Setting it to false
            // stores null in place of "async".
            get { return !GalviRen.Strings.IsNullOrEmpty(getAtt("async")); }
            set { setAtt("async", value ? "async" : null); }
        }

        /// <summary>
        /// A path starting with "/" gets the application path prefixed unless preservePath is set.
        /// For example, with AppPath "/app", "/js/a.js" becomes "/app/js/a.js". Relative paths are
        /// returned unchanged.
        /// </summary>
        protected string GetPath()
        {
            string s = src;
            if (!preservePath && GalviRen.Strings.StartsWith_ext(s, "/"))
                s = Glob.AppPath + s;
            return s;
        }

        public ScriptLink()
        {
            type = "text/javascript";
            _tag = "script";
            // A script element needs an explicit closing tag in HTML, so the tag is not
            // self-closing.
            _selfClosing = false;
        }

        protected override void Render(HtmlTextWriter w)
        {
            setAtt("src", GetPath());

            base.Render(w);
        }

        /// <summary>
        /// The empty override means children never render, so the element is always empty between
        /// its tags.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter w)
        {
        }

    }

}
