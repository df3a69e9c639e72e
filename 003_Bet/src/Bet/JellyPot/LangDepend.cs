/*
 * How a field depends on language; Empty, Constant, Undepend and NotLangDepend all equal None.
 */
namespace Bet.JellyPot
{
    public enum LangDepend { None, FirstValue, Values, Items, Empty = None, Constant = None, Undepend = None, NotLangDepend = None }
}
