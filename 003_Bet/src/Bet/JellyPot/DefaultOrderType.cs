namespace Bet.JellyPot
{
    public enum DefaultOrderType { Field, Custom, CustomDesc, Tree }
}
