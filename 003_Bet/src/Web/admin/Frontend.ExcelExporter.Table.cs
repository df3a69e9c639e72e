/*
 * Exposes the base Excel Table unchanged in this namespace.
 */
using Bet.AppBase.ExcelUI;

namespace Bet.JellyPot.ExcelUI
{
	public class Table : Bet.AppBase.ExcelUI.Table
	{ }
}
