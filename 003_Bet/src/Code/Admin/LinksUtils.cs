/*
 * Builds admin links: JavaScript snippets that call BetJs.Jelly.Admin functions, and URLs to the
 * admin main page. Values are formatted directly into single-quoted script arguments or query
 * strings. Each type path is first passed through PathUtils.PrelozNaTecky.
 */
using System.Web;
using System.Web.UI;
using System.Web.Security;
using System.IO;


using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin {
public class LinksUtils {

	#region Variables

	public static string VariableEditLink(Variable v) {
		return string.Format(@"BetJs.Jelly.Admin.OpenVariable('{0}');", v.name);
	}

	public static string VariableAddLink(Collection col) {
		return string.Format(@"BetJs.Jelly.Admin.AddVariable('{0}');", col.colName);
	}

	public static string VariableEditUrl(Variable v) {
		return VariableEditUrl(v.name);
	}

	public static string VariableEditUrl(string varName) {
		// The query key picks the mode: v here, a in VariableAddUrl and c in VariableControlUrl,
		// while l carries the current language name. Example: AppPath "/web", AdminPath "/admin",
		// variable "news" and language "en" give "/web/admin/main.aspx?v=news&l=en".
		string result=string.Format(@"{0}{1}/main.aspx?v={2}&l={3}", Glob.AppPath, Glob.AdminPath, varName, Glob.Lang.name);

		return result;
	}

	public static string VariableAddUrl(Collection col) {
		return VariableAddUrl(col.colName);
	}

	public static string VariableAddUrl(string colName) {
		string result=string.Format(@"{0}{1}/main.aspx?a={2}&l={3}", Glob.AppPath, Glob.AdminPath, colName, Glob.Lang.name);

		return result;
	}

	public static string VariableControlUrl(string controlName) {
		string result=string.Format(@"{0}{1}/main.aspx?c={2}&l={3}", Glob.AppPath, Glob.AdminPath, controlName, Glob.Lang.name);

		return result;
	}

	#endregion

	#region Simple img

	public static string SimpleImgEdit(string typePath, string fName, int imgID) {

		return string.Format(@"BetJs.Jelly.Admin.SimpleImgEdit('{0}', '{1}', {2});", 
						PathUtils.PrelozNaTecky(typePath), fName, imgID);

	}

	public static string SimpleImgEditAttr(string typePath, string fName, int imgID) {

		// Same three values as SimpleImgEdit, but as a bare comma-separated list with no quotes
		// and no function call.
		return string.Format(@"{0}, {1}, {2}",
						PathUtils.PrelozNaTecky(typePath), fName, imgID);

	}

	public static string SimpleImgDelete(string fName) {

		// Simple images are removed through the same ImgDelete script function as Img fields.
		return string.Format(@"BetJs.Jelly.Admin.ImgDelete('{0}');", fName);

	}

	#endregion

	#region Img

	public static string ImgEdit(string typePath, string fName, int imgID) {

		return string.Format(@"BetJs.Jelly.Admin.ImgEdit('{0}', '{1}', {2});", 
						PathUtils.PrelozNaTecky(typePath), fName, imgID);

	}

	public static string ImgEditAttr(string typePath, string fName, int imgID) {

		// Bare comma-separated form of ImgEdit, and its output is the same as SimpleImgEditAttr.
		return string.Format(@"{0}, {1}, {2}",
						PathUtils.PrelozNaTecky(typePath), fName, imgID);

	}

	public static string ImgDelete(string fName) {

		return string.Format(@"BetJs.Jelly.Admin.ImgDelete('{0}');", fName);

	}


	public static string ImgColItemBulkAdd(string typePath, string fName) {

		return string.Format(@"BetJs.Jelly.Admin.ImgColBulkAdd('{0}', '{1}');", 
						PathUtils.PrelozNaTecky(typePath), fName);

	}


	public static string ImgColItemBulkDelete(string typePath, string fName) {

		return string.Format(@"BetJs.Jelly.Admin.ImgColBulkDelete('{0}', '{1}');", 
						PathUtils.PrelozNaTecky(typePath), fName);

	}


	public static string ColImgItemBulkAdd(string typePath, string fName, string destField) {

		// Calls the same script function as ImgColItemBulkAdd, with destField as an extra third
		// argument.
		return string.Format(@"BetJs.Jelly.Admin.ImgColBulkAdd('{0}', '{1}', '{2}');", 
						PathUtils.PrelozNaTecky(typePath), fName, destField);

	}

	#endregion

	#region File

	public static string FileEdit(string typePath, string fName, int fileID) {

		return string.Format(@"BetJs.Jelly.Admin.FileEdit('{0}', '{1}', {2});", 
						PathUtils.PrelozNaTecky(typePath), fName, fileID);

	}

	public static string FileDelete(string fName) {

		// Only the field name is passed, so the script call carries no type path or file id.
		return string.Format(@"BetJs.Jelly.Admin.FileDelete('{0}');", fName);

	}

	#endregion
}
}
