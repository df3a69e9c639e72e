namespace Bet.JellyPot.Admin
{
	public partial class DateTimeField
	{
		protected global::Bet.AppBase.UI.Div divItem;
		protected global::Bet.AppBase.UI.Span lbFieldTitle;
		protected global::Bet.AppBase.UI.Span lbFieldDesc;
		protected global::Bet.AppBase.UI.Input txDatum;
		protected global::Bet.AppBase.UI.Input txCas;
		protected global::Bet.AppBase.UI.Div divErr;
		protected global::Bet.AppBase.UI.Span lbErr;
	}
}
