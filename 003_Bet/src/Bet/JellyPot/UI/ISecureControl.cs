/*
 * Control exposing visibleFor and hiddenFor strings, the same pair that ApplySecurityPC takes.
 */
namespace Bet.JellyPot.UI
{
    public interface ISecureControl
    {
        string visibleFor { get; }
        string hiddenFor { get; }
    }
}
