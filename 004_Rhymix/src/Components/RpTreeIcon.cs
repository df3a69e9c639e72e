/*
 * A group icon that turns on writeLevelStyle when constructed.
 */
namespace Bet.AppBase.UI
{
	public class RpTreeIcon : RpGroupIcon2
	{
		public RpTreeIcon()
		{
			writeLevelStyle = true;
		}
	}
}
