/*
 * Exposes the base Excel Column unchanged in this namespace.
 */
using Bet.AppBase.ExcelUI;

namespace Bet.JellyPot.ExcelUI
{
	public class Column : Bet.AppBase.ExcelUI.Column
	{ }
}
