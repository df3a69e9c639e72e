namespace Bet.JellyPot
{
    /// <summary>
    /// Run modes: Debug is 0 and Release is 1; Regular equals Release and every other alias equals
    /// Debug.
    /// </summary>
    public enum RunMode { Debug = 0, Release = 1, Develop = Debug, Development = Debug, DEBUG = Debug, DebugWeb = Debug, Test = Debug, Regular = Release }
}
