namespace Bet.JellyPot.UI
{
    /// <summary>
    /// Control, který určuje jazyk controlům v něm umístěným.
    /// </summary>
    public interface ILangContainer
    {
         string lang { get; }
    }
}
