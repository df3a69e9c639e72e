/*
 * Named preference carrying a cache duration and a database duration.
 */
namespace Bet.JellyPot
{
    using System;

    public interface IPref
    {
        TimeSpan cacheDuration { get; }
        TimeSpan dbDuration { get; }
        string name { get; }
        string subName { get; }
    }
}
