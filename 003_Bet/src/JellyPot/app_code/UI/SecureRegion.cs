/*
 * Shows its child content only when SecureControlUtils grants access. The rights are evaluated at
 * render time, and when access is denied nothing is written, not even the tag. SetContent adds
 * nothing, and skipValidation is fixed to false.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Bet.AppBase.UI;
using GalviRen;
using Bet.AppBase;
using System.Security.Cryptography;

namespace Bet.JellyPot.UI {
    public class SecureRegion : BaseContainerable, IContainerable, ISecureConteinerableControl, ISecureControl, ILangContainerable {
        #region Atributy

        public string visibleFor { get; set; }
        public string hiddenFor { get; set; }
        public bool skipValidation {
            get { return false; }
        }
        #endregion
    
    
        #region Constructor
        public SecureRegion() {

        }
        #endregion


        #region Methods
        protected override void SetContent() {
        }

        protected override void Render(HtmlTextWriter w) {
            bool allow = SecureControlUtils.VyhodnotPrava(this);
            if (allow) {
                base.Render(w);
            }
        }
        #endregion
    }
}
