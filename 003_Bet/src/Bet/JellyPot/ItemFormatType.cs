/*
 * Item format is Text or Img; an unset value means Text.
 */
namespace Bet.JellyPot
{
    public enum ItemFormatType { Text, Img }
}
