/*
 * Enumerable collection that can be sorted, cut to a range and filtered by visibility rules, which
 * together support paged display.
 */
namespace Bet.JellyPot
{
    using System.Collections;

    using GalviRen;

    public interface IPageableCol : IEnumerable
    {
        int Count { get; }

        void SortPC(Language lang, Order order);
        IPageableCol GetRangePC(int startIdx, int count);
        IPageableCol ApplySecurityPC(Language lang, string visibleFor, string hiddenFor);
    }
}
