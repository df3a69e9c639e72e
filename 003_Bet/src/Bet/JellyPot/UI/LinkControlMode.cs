/*
 * Link rendering modes; Default and Anchor are aliases of Link.
 */
namespace Bet.JellyPot.UI
{
    public enum LinkControlMode { Link, FullLink, Text, Sitemap, Default = Link, Anchor = Link }
}
