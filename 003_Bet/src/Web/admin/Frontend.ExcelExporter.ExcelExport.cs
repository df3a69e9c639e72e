/*
 * Exposes the base ExcelExport unchanged in this namespace.
 */
using Bet.AppBase.ExcelUI;

namespace Bet.JellyPot.ExcelUI
{
	public class ExcelExport : Bet.AppBase.ExcelUI.ExcelExport
	{ }
}
