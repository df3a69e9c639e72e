/*
 * Shared admin constants (the error CSS class and the largest thumbnail and preview sizes) and a
 * helper that renders a file-type icon as an img tag.
 */
using System.Web;
using System.Web.UI;
using System.Web.Security;

namespace Bet.JellyPot.Admin {
public class AdminUiUtils {

	public const string		errClass			="error";

	public const int		imgThumbMaxWidth	= 138;
	public const int		imgThumbMaxHeight	= 138;

	public const int		imgPreviewMaxWidth	= 390;
	public const int		imgPreviewMaxHeight	= 372;

	public static string PreviewFileIcon(string ext) {
		// Icon path, alt text and size come from the entry for this extension in the "default128"
		// icon set.
		FileIconInfo fiInfo=FileIconInfo.Get(ext, FileIconSet.Get("default128"));

		string html=string.Format(@"<img src=""{0}"" alt=""{1}"" height=""{2}"" width=""{3}"" />", 
						fiInfo.path, fiInfo.alt, fiInfo.height, fiInfo.width);

		return html;
	}
}

}
