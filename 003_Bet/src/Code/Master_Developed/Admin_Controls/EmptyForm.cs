/*
 * User control that adds no members; all its behaviour comes from UserControl.
 */
using System.Web;
using System.Web.UI;

namespace Bet.JellyPot.Admin
{
	public class EmptyForm : System.Web.UI.UserControl
	{
	}
}
