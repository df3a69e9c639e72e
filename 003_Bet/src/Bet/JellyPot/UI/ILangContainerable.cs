namespace Bet.JellyPot.UI
{
    using System.Web.UI;

    /// <summary>
    /// Exposes only NamingContainer, without IContainerable's container string.
    /// </summary>
    public interface ILangContainerable
    {
         Control NamingContainer { get; }
    }
}
