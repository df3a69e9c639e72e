/*
 * Default orderings for collections; CmsDefined, CustomAscending and CustomDescending are aliases
 * of Field, Custom and CustomDesc.
 */
namespace Bet.JellyPot
{
    public enum DefaultOrderType { Field, Custom, CustomDesc, Tree, CmsDefined = Field, CustomAscending = Custom, CustomDescending = CustomDesc }
}
