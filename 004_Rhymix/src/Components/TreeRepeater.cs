/*
 * A StructuredRepeater with no members of its own.
 */
namespace Bet.AppBase.UI
{
	public class TreeRepeater : StructuredRepeater
	{
	}
}
