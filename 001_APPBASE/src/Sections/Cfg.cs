/*
 * Cfg is an enum with one value, App.
 */
namespace Bet.AppBase
{
	public enum Cfg
	{
		/// <summary>
		/// As the first member, App equals zero, so default(Cfg) is App.
		/// </summary>
		App,
    }
}
