namespace Bet.JellyPot.Admin
{
	public partial class FileCollectionField
	{
		protected global::Bet.AppBase.UI.Div divItem;
		protected global::Bet.AppBase.UI.Span lbFieldTitle;
		protected global::Bet.AppBase.UI.Span lbFieldDesc;
		protected global::Bet.AppBase.UI.SimpleRepeater rpCol;
		protected global::Bet.AppBase.UI.Div divErr;
		protected global::Bet.AppBase.UI.Span lbErr;
		protected global::Bet.AppBase.UI.Span lbAdd;
		protected global::Bet.AppBase.UI.Span lbImgTag;
		protected global::Bet.AppBase.UI.HiddenInt hAkce;
		protected global::Bet.AppBase.UI.Hidden hAkceParams;
		protected global::Bet.AppBase.UI.Hidden hSelected;
	}
}
