namespace Bet.JellyPot.UI
{
    public enum LinkControlMode { Link, FullLink, Text, Sitemap }
}
