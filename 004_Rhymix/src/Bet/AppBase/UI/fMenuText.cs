/*
 * Plain menu text rendered as a span, with the same default separator flags as a menu link but no
 * link class.
 */
using System.Web.UI.WebControls;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI
{
    /// <summary>
    /// Odkaz v hornjim menu.
    /// </summary>
    public class fMenuText : Div, fMenuIItem
    {
        public bool separatorBefore { get; set; }
        public bool separatorAfter { get; set; }

        public fMenuText()
        {
            tag = "span";
            separatorAfter = true;
            separatorBefore = true;
        }
    }
}
