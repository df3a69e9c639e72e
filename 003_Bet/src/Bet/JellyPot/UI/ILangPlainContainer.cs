namespace Bet.JellyPot.UI
{
    /// <summary>
    /// Contract exposing a single read-only lang string property.
    /// </summary>
    public interface ILangPlainContainer
    {
         string lang { get; }
    }
}
