/*
 * Contract for limit collections, exposing one read-only string, limitHash.
 */
namespace Bet.AppBase
{
	public interface ILimitCol
	{
		string limitHash { get; }
	}
}
