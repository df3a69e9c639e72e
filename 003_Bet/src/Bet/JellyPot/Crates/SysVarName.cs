/*
 * Enum SysVarName, with Jelly as its only member.
 */
namespace Bet.JellyPot.Crates
{
    public enum SysVarName { Jelly}
}
