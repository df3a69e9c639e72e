using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Bet.AppBase.UI;
using GalviRen;
using Bet.AppBase;

namespace Bet.JellyPot.UI {
    /// <summary>
    /// Summary description for RpLink
    /// </summary>
    public class RpLink : AVar {
    }
}
