namespace Bet.JellyPot.UI
{
    /// <summary>
    /// Adds preservePath and preserveLangDir flags to ILangContainerable.
    /// </summary>
    public interface ILinkControl : ILangContainerable
    {
        bool preservePath { get; }
        bool preserveLangDir { get; }
    }
}
