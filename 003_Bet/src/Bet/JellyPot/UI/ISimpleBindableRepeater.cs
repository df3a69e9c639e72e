namespace Bet.JellyPot.UI
{
    /// <summary>
    /// Repeater contract with a settable DataSource and two binding methods.
    /// </summary>
    public interface ISimpleBindableRepeater : IContainerable
    {
         void SimpleDataBind();
         void DataBind();
         object DataSource { get; set; }
    }
}
