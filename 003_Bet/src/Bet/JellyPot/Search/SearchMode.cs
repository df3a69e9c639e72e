/*
 * Search modes Or, And and Phrase; an unset value means Or.
 */
namespace Bet.JellyPot.Search
{
    public enum SearchMode { Or, And, Phrase }
}
