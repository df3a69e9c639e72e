namespace Bet.JellyPot.UI
{
    /// <summary>
    /// Extends IContainerable with a read-only attributes string property.
    /// </summary>
    public interface IControlAttsAtts : IContainerable
    {
        string attributes { get; }
    }
}
