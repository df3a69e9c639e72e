namespace Bet.JellyPot.UI
{
    using System.Web.UI;

    /// <summary>
    /// An ASP.NET naming container that accepts SecureRule instances through RegisterRule.
    /// </summary>
    public interface ISecureRuleSet : INamingContainer
    { 
        void RegisterRule(SecureRule c);
    }
}
