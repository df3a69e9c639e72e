/*
 * Empty class; its protected constructor lets only derived classes instantiate it.
 */
namespace Bet.AppBase
{
	public class Cp
	{
		protected Cp() { }
	}
}
