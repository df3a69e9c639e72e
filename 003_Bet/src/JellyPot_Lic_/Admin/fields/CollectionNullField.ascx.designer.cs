namespace Bet.JellyPot.Admin
{
    public partial class CollectionNullField
    {
        protected global::Bet.AppBase.UI.Span lbFieldTitle;
        protected global::Bet.AppBase.UI.Span lbFieldDesc;
    }
}
