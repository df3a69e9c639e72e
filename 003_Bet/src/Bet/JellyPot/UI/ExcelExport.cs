/*
 * Makes the AppBase ExcelExport control available in the JellyPot.UI namespace without adding
 * members.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Serialization;


namespace Bet.JellyPot.UI
{
	public class ExcelExport : Bet.AppBase.UI.ExcelExport
	{
	}

}
