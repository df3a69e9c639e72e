/*
 * Internal dimension modes for resizing; NoSet is the zero default.
 */
namespace Bet.JellyPot.ImgResizing
{
    internal enum DimensionMode { NoSet, Fixed, Range }
}
