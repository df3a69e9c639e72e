/*
 * Shows a 15x12 paperclip image with the item's text moved into its tooltip. The red variant is
 * used when cervena is set, and the image is hidden when there is no text.
 */
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI {
    public class IkPoznamka : A_IkRpItem {

        public bool cervena { get; set; }

        protected override void ComposeContent(object dataItem) {
            base.ComposeContent(dataItem);
            appSrc = Glob.Current.AppBase_Path + "/img/sponka2.gif";

            if (cervena) appSrc = Glob.Current.AppBase_Path + "/img/sponka3.gif";
            height = 12;
            width = 15;
            if (!Strings.IsNullEmptyOrWhite(Text)) { title = Text; Text = ""; Visible = true; }
            else Visible = false;
        }

    }
}
