using System.Web.UI.WebControls;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI
{
    /// <summary>Rozhraní pro položku generického typu <see cref="fMenuItems">generického fMenu</see>.</summary>
    public interface fMenuIItem
    {
        /// <summary>True - má se separátor nakreslit před položku.</summary>
        bool separatorBefore { get; }

        /// <summary>True - má se separátor nakreslit za položku.</summary>
        bool separatorAfter { get; }
    } //fMenuIItem
}
