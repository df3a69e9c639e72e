using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using GalviRen;

namespace Bet.AppBase.UI
{
    /// <summary>Zobrazuje pri najeti mysi napovedný text jako dodatečný tip, pokud je k dispozici.</summary>
    public class HelpBaloon : System.Web.UI.Control
    {
        protected string _src;
        protected string _txt;
        protected int _idx;

        /// <summary>Klíč v rámci kolekce textů v aktuální jazykové mutaci, ktery popisuje HelpBaloon.</summary>
        public string src 
        { 
            get
            {
                return _src;
            }
            set
            {
                _src = value;
            }
        }
        /// <summary>Napovedný text, ktery je zobrazen v tipu popisujiciho HelpBaloon.</summary>
        public string text
        {
            get
            {
                return _txt;
            }
            set
            {                
                _txt = value;
            }
        }
        /// <summary>Index napovedného textu v globalnim kontextu. Slouzi k identifikaci dilcich textu v ramci HTML strankyHelpBaloonu.
        /// </summary>
        /// <example>Pokud nekde na strance je vice pomocnych popisu a podtrhovanich zkraceniny (abbr), pak jim muze být indexem prirazeno dane baloonID.</example>
        public int baloonID
        {
            get { return _idx; }
            set { _idx = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // A non-empty src replaces any text set directly. If the lookup returns null or empty,
            // nothing is rendered.
            if (src != null && src != "")
            {
                text = Texts.GetOpt(src);
            }

            if (text != null && text != "")
            {
                // The control itself renders nothing. A hidden div is appended at the end of the
                // page instead, with an id built from baloonID, so balloons should not share a
                // baloonID.
                RenderUtils.RegisterEndingHtmlCode("<div class=\"helpBaloon\" id=\"helpBaloon-{0}\" style=\"display:none\">{1}</div>", baloonID, text);
                JsUtils.RegisterJsLib(JsLibs.Controls.ControlsMain);
            }
        }
    }
}
