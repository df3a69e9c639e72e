/*
 * Initialization only calls Dispose, whose body is empty, so nothing runs.
 */
namespace Bet.JellyPot {
	public class Timers {
		public static void Inicialize() {
			Dispose() ;
		}


		protected static void Dispose() {
		}
	}
}
