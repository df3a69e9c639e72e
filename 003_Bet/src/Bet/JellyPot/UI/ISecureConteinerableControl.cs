namespace Bet.JellyPot.UI
{
    /// <summary>
    /// Zabezpečený control (visibleFor/hiddenFor), jehož skupiny mohou být dány polem proměnné jeho containeru.
    /// </summary>
    public interface ISecureConteinerableControl : ISecureControl, IContainerable, ILangContainerable
    {
    }
}
