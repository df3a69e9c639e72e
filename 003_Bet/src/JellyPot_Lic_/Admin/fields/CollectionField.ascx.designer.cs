namespace Bet.JellyPot.Admin
{
    public partial class CollectionField
    {
        protected global::Bet.AppBase.UI.Span lbFieldTitle;
        protected global::Bet.AppBase.UI.Span lbFieldDesc;
        protected global::Bet.AppBase.UI.SimpleRepeater rpCol;
        protected global::Bet.AppBase.UI.Span lbAdd;
        protected global::Bet.AppBase.UI.Div divFilter;
        protected global::Bet.AppBase.UI.Input txFilter;
        protected global::Bet.AppBase.UI.Div divFilterErr;
    }
}
