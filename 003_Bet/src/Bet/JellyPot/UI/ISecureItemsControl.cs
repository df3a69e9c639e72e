namespace Bet.JellyPot.UI
{
    /// <summary>
    /// Contract with two strings, itemsVisibleFor and itemsHiddenFor.
    /// </summary>
    public interface ISecureItemsControl
    {
        string itemsVisibleFor { get; }
        string itemsHiddenFor { get; }
    }
}
