namespace Bet.JellyPot.Admin
{
	public partial class ImgField
	{
		protected global::Bet.AppBase.UI.Div divItem;
		protected global::Bet.AppBase.UI.Span lbFieldTitle;
		protected global::Bet.AppBase.UI.Span lbFieldDesc;
		protected global::Bet.AppBase.UI.Div divImgBox;
		protected global::Bet.AppBase.UI.Span lbImgTag;
		protected AdminSpan mAdd;
		protected AdminSpan mEdit;
		protected AdminSpan mDelete;
		protected global::Bet.AppBase.UI.HiddenInt hImg;
		protected global::Bet.AppBase.UI.Div divErr;
		protected global::Bet.AppBase.UI.Span lbErr;
	}
}
