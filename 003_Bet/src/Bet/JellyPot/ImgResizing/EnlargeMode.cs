/*
 * Image resize modes; NotSet has the same value as Maintain, so the two act alike.
 */
namespace Bet.JellyPot.ImgResizing
{
    public enum EnlargeMode { Maintain, Maximize, Minimize, MaintainCrop, NotSet = Maintain }
}
