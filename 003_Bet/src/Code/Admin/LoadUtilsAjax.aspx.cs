/*
 * Ajax endpoint that returns small HTML fragments to admin editors: fixed messages for bad or
 * missing image content, and a file-type icon for a chosen file name. Access needs admin enabled
 * and editor rights. The action is matched case-insensitively, and an unknown action writes
 * nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using System.IO;


using GalviRen;
using Bet.AppBase.UI;
using Bet.JellyPot.Upload;


namespace Bet.JellyPot.Admin {
public class LoadUtilsAjax : Page {

	protected override void OnLoad(EventArgs e) {
		PageUtils.Expires();

		if(!Glob.IsAdminEnabled) UploadUtils.Deny();
		if(!Glob.User.rights.isEditor) UploadUtils.Deny();

		string action=Page.Request["action"];

		if(Strings.Compare(action, "imgBadContent"		, Case.Insenzitive)	) { ImgBadContent()					; return; }
		if(Strings.Compare(action, "simpleImgBadContent", Case.Insenzitive)	) { SimpleImgBadContent()			; return; }
		if(Strings.Compare(action, "noImgContent"		, Case.Insenzitive)	) { NoImgContent()					; return; }
		if(Strings.Compare(action, "fileIcon"			, Case.Insenzitive)	) { string name=Page.Request["fileName"];
																				PreviewFileIcon(name)			; return; }

	}


	protected void ImgBadContent() {
		// Each message is an admin text wrapped in a paragraph of class popis, and then the
		// response is ended.
		string html=string.Format("<p class=\"popis\">{0}</p>", TextUtils.GetAdminText("Imgs/Img/BadType2"));
		HttpContext.Current.Response.Write(html);
		RedirectUtils.End();
	}

	protected void SimpleImgBadContent() {
		string html=string.Format("<p class=\"popis\">{0}</p>", TextUtils.GetAdminText("Imgs/SimpleImg/BadType2"));
		HttpContext.Current.Response.Write(html);
		RedirectUtils.End();
	}

	protected void NoImgContent() {
		string html=string.Format("<p class=\"popis\">{0}</p>", TextUtils.GetAdminText("Imgs/NoImg"));
		HttpContext.Current.Response.Write(html);
		RedirectUtils.End();
	}




	protected void PreviewFileIcon(string fileName) {



		string html;
		if(Strings.IsNullEmptyOrWhite(fileName)) {

			html=TextUtils.GetAdminText("Files/NoFile");

		} else {

			// Example: "report.pdf" gives ".pdf", which becomes "pdf" once the dot is removed; a
			// name with no extension gives an empty string.
			string ext=Path.GetExtension(fileName);
			ext		  =Strings.RemovePrefix(ext, ".", Case.Senzitive);

			html	  =AdminUiUtils.PreviewFileIcon(ext);

		}

		HttpContext.Current.Response.Write(html);
		RedirectUtils.End();
	}
}

}
