/*
 * Text span control that adds nothing to Bet.AppBase.UI.Span.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Bet.AppBase;
using GalviRen;

namespace Bet.JellyPot.UI {
public class Tx : Bet.AppBase.UI.Span {}
}
