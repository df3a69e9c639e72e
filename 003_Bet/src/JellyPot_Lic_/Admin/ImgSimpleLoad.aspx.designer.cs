namespace Bet.JellyPot.Admin
{
    public partial class ImgSimpleLoad
    {
        protected global::Bet.AppBase.UI.Span lbImgTag;
        protected global::Bet.AppBase.UI.Span lbInfo;
        protected global::Bet.AppBase.UI.Div divAlt;
        protected global::Bet.AppBase.UI.Input txAlt;
        protected global::Bet.AppBase.UI.Div divSize;
        protected global::Bet.AppBase.UI.Input txWidth;
        protected global::Bet.AppBase.UI.Input txHeight;
        protected global::Bet.AppBase.UI.Div divLink;
        protected global::Bet.AppBase.UI.Input txLink;
        protected global::Bet.AppBase.UI.Span mDelete;
        protected Text lbSelectImg;
    }
}
