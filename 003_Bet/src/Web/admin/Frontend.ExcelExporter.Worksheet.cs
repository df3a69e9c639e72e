/*
 * Exposes the base Excel Worksheet unchanged in this namespace.
 */
using Bet.AppBase.ExcelUI;

namespace Bet.JellyPot.ExcelUI
{
	public class Worksheet : Bet.AppBase.ExcelUI.Worksheet
	{ }
}
