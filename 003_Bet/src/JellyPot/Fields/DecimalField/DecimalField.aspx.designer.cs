namespace Bet.JellyPot.Admin
{
	public partial class DecimalField
	{
		protected global::Bet.AppBase.UI.Div divItem;
		protected global::Bet.AppBase.UI.Span lbFieldTitle;
		protected global::Bet.AppBase.UI.Span lbFieldDesc;
		protected global::Bet.AppBase.UI.Input txMain;
		protected global::Bet.AppBase.UI.Div divErr;
		protected global::Bet.AppBase.UI.Span lbErr;
	}
}
