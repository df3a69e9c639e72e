using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI
{
    /// <summary>Rozhraní pro objekt zajišťující seřazování datových kontejnerů dle "záhlaví tabulky".</summary>
    public interface ISortHeadSet
    {
        /// <summary>Informuje o předpisu pro seřazování.</summary>
        Order order { get; set; }

        /// <summary>Informuje, zda je předpis pro seřazování nastaven.</summary>
        bool orderWasSet { get; }

        /// <summary>Identifikátor ISortHeadSet.</summary>
        string sortID { get; }

    } //ISortHeadSet

    /// <summary>Rozhraní pro objekt, který může fungovat jako SortHead.</summary>
    public interface ISortHead
    {
        /// <summary>Informuje, o kontejneru, ve kterém se nachází.</summary>
        System.Web.UI.Control NamingContainer { get; }
    } //ISortHead
}
