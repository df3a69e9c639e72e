/*
 * Plain web Control with an empty constructor and no members.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;


namespace Bet.JellyPot.UI
{
	public class DbCheck : Control
	{
		public DbCheck() {
		}
	}
}
