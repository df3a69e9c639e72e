/*
 * Select control that adds nothing to Bet.AppBase.UI.Select.
 */
using System.Web;
using System.Web.UI.WebControls;
using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.UI {
public class TxSelect : Bet.AppBase.UI.Select {}
}
