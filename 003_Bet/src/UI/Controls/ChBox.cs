/*
 * Subclass of Check that adds nothing; its constructor is empty.
 */
using Bet.AppBase.UI;


namespace Bet.JellyPot.UI
{
	public class ChBox : Check
	{
		public ChBox() {
		}
	}
}
