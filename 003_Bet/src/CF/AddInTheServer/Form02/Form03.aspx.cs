/*
 * Declares a page class with no server-side behavior.
 */
using Bet.JellyPot;
using System.Web;
using Bet.AppBase;
using GalviRen;


namespace Bet.JpTest {
	public class Form03Page : System.Web.UI.Page { 
	}
}
