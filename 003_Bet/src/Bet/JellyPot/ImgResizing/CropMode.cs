/*
 * Image resizing crop choice: Crop, the zero default, or Place.
 */
namespace Bet.JellyPot.ImgResizing
{
    public enum CropMode { Crop, Place }
}
