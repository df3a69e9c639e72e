namespace Bet.JellyPot.Admin
{
    public partial class Main
    {
        protected global::Bet.AppBase.UI.Div divPlace;
    }
}
