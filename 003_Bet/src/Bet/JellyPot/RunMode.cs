namespace Bet.JellyPot
{
    public enum RunMode { Debug = 0, Release = 1 }
}
