using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI
{
    /// <summary>Prvek pro vložení odkazu na CSS soubor do stránky.</summary>
    [ToolboxData("<{0}:styleLink runat=\"server\" href=\"\" />")]
    public class StyleLink : WebControl
    {
        /// <summary>Adresa url souboru.</summary>
        public string href { get; set; }

        /// <summary>Cílové zařízení.</summary>
        public string media { get; set; }

        /// <summary>Definuje, zda se má method Render volat i z objektu CssFileUtils.Render.</summary>
        public bool alterVerse { get; set; }
        
        public StyleLink()
        {
            alterVerse = true;
        } //ctor

        protected override void Render(HtmlTextWriter w)
        {
            CssFileUtils.Render(w, Glob.Current.StylePath, href, media, alterVerse);
        } //Render
    } //StyleLink
}
