using System.Threading;
using System.Web.Caching;


namespace Bet.AppBase
{
	/// <summary>
	/// Odepisovani timeru by nemelo mit zadnej vliv, timery by se mely samy odvezat od garbage collectoru. Dispose nedelam
	/// klasicky, i kdyz by to mohlo vypadat. Hlavni duvod je neblokovat a slozite neresit nesmrtelnost aplikace.
	/// </summary>
	public class Timers
	{
		protected static Timer autoUpdateTimer;
		public static void Inicialize()
		{
			Dispose();
		}

		public static void Dispose()
		{
		}
	}
}
