namespace Bet.JellyPot.Admin
{
    public partial class LangExi
    {
        protected global::Bet.AppBase.UI.Div divImportForm;
        protected global::System.Web.UI.WebControls.Button btExport;
        protected global::Bet.AppBase.UI.Div divImportVysledek;
        protected global::Bet.AppBase.UI.Span lbExportVysledek;
        protected global::Bet.AppBase.UI.StringSelect selImportLanguage;
        protected global::System.Web.UI.WebControls.Button btImport;
        protected global::Bet.AppBase.UI.Span lbImportVysledek;
        protected global::Bet.AppBase.UI.Div divNormal;
        protected global::Bet.AppBase.UI.Div divNoLangs;
    }
}
