namespace Bet.JellyPot
{
    public enum LangDepend { None, FirstValue, Values, Items }
}
