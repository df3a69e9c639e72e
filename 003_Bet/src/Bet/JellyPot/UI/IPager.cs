/*
 * Pager that is initialised with an item count and exposes start and end indexes and a forRepeater
 * string.
 */
namespace Bet.JellyPot.UI
{
    public interface IPager
    {
         void Initialize(int count);
         int startIdx { get; }
         int endIdx { get; }
         string forRepeater { get; }
    }
}
