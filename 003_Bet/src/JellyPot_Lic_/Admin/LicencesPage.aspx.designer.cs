namespace Bet.JellyPot.Admin
{
    public partial class LicencesPage
    {
        protected global::Bet.AppBase.UI.Span lbVysledek;
    }
}
