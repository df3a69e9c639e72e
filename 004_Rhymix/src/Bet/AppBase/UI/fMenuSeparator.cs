using System.Web.UI.WebControls;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI
{
    /// <summary>
    /// Rozdělovač záznamů v hlavním menu aplikace.
    /// </summary>
    public class fMenuSeparator : Control
    {
    }

}
