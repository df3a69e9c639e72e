namespace Bet.JellyPot.UI
{
    using System.Web.UI;

    /// <summary>
    /// Contract for controls exposing their NamingContainer plus a container string.
    /// </summary>
    public interface IContainerable
    {
         Control NamingContainer { get; }
         string container { get; }
    }
}
