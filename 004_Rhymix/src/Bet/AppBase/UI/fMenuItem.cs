/*
 * Top menu link rendered as a span that gets the link CSS class on load. Both separator flags
 * default to true, so the menu puts " | " on either side unless one is switched off.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI
{
    /// <summary>
    /// Odkaz v hornjim menu.
    /// </summary>
    public class fMenuItem : Div, fMenuIItem
    {
        public bool separatorBefore { get; set; }
        public bool separatorAfter { get; set; }

        public fMenuItem()
        {
            tag = "span";
            separatorAfter = true;
            separatorBefore = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            CssUtils.AddClass(this, "link");
        }
    }
}
