namespace Bet.JellyPot.UI {
}
