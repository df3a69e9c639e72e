/*
 * Exposes the base Excel Row unchanged in this namespace.
 */
using Bet.AppBase.ExcelUI;

namespace Bet.JellyPot.ExcelUI
{
	public class Row : Bet.AppBase.ExcelUI.Row
	{ }
}
