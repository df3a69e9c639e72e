/*
 * Picks one of four sources, firstVar through fourthVar, defaulting to firstVar.
 */
namespace Bet.JellyPot.UI
{
    public enum ContainerSource{ firstVar, secondVar, thirdVar, fourthVar }
}
