/*
 * Versions named Ver11 through Ver22, in ascending declaration order.
 */
namespace Bet.JellyPot
{
    public enum ExiVersion { Ver11, Ver20, Ver21, Ver22 }
}
