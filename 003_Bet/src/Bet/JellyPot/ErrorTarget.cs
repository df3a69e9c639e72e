/*
 * Four ErrorTarget values, starting with Main as the default zero value.
 */
namespace Bet.JellyPot
{
    public enum ErrorTarget { Main, WrongVarType, UnvalidVar, Crawler }
}
