using System.Web.UI.WebControls;

namespace Bet.AppBase.UI
{
    /// <summary>Metoda převedení položky seznamu na položku JListItem.</summary>
    /// <param name="item">Položka seznamu.</param>
    /// <returns>Naformátovaná položka.</returns>
    public delegate JListItem ItemFormatMethodDelegate(ListItem item);
}
