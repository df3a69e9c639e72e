/*
 * Pauses the rendering thread and writes no output.
 */
using System.Web.UI;
using System.Threading;

namespace Bet.JellyPot.UI
{
	public class Slow : Control
	{
		public int duration { get; set; }

		protected override void Render(HtmlTextWriter w) {
			// The pause defaults to 2500 milliseconds unless duration is positive.
			var d = 2500;
			if(duration > 0) {
				d = duration;
			}
			Thread.Sleep(d);
		}
	}
}
