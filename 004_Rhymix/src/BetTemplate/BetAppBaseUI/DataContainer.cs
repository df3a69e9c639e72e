using System.Web.UI;

namespace Bet.AppBase.UI
{
    /// <summary>Základ ovládacích prvků datového kontejneru (viz SortHeadDataContainer).</summary>
    public class DataContainer : Control
    {
    } //DataContainer
}
