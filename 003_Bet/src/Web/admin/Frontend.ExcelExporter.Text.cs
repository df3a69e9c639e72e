/*
 * Exposes the base Excel Text unchanged in this namespace.
 */
using Bet.AppBase.ExcelUI;

namespace Bet.JellyPot.ExcelUI
{
	public class Text : Bet.AppBase.ExcelUI.Text
	{ }
}
