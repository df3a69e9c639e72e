/*
 * Collation choice for search; an unset value means AccentSenzitive.
 */
namespace Bet.JellyPot.Search
{
    public enum CollationMode { AccentSenzitive, AccentInsezitive }
}
