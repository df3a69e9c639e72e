/*
 * Static holder that keeps the last registered VariableForm; registering a CollectionForm does
 * nothing.
 */
using System.Web;
using System.Web.UI;
using System.Web.Security;


using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin {
public class MainForm {


	protected static VariableForm _mainForm;

	internal static void Register(VariableForm c) { _mainForm=c; }
	internal static void Register(CollectionForm c) { }
}
}
