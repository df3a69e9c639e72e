/*
 * Renders the editor dialog for one image field and feeds its client-side upload script. OnLoad
 * requires admin to be enabled and editor rights, then builds field rights from the "t" and "f"
 * parameters and, when the image id "i" resolves, checks those rights against that image.
 * PripojImg fills the preview, the name and the alt text, or a placeholder when there is no image.
 * The preview src uses the ImgGet editor route with dimensions fitted to the preview limits. The
 * ids, field identifiers and localized messages are then handed to the script as variables.
 */
#region Using directives

using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using GalviRen;
using Bet.AppBase;
using Bet.AppBase.UI;
using Bet.JellyPot;
using Bet.JellyPot.UI;

#endregion

namespace Bet.JellyPot.Admin {
	public class ImgLoad: Page {

		#region Deklarace

		protected Span lbImgTag, lbInfo;

		protected Span mDelete;
		protected Div divAlt;
		protected Input txAlt;

		protected Text lbSelectImg;
		#endregion

		#region Events

		protected override void OnLoad(EventArgs args) {
			if (!Glob.IsAdminEnabled) SecureUtils.DenyDialog();

			//secure
			if (!Glob.User.rights.isEditor) SecureUtils.DenyDialog();

			// read input
			string typeOrPath = Conv.ToStringN(Page.Request.QueryString["t"]);
			string fieldName = Conv.ToStringN(Page.Request.QueryString["f"]);
			// The rights depend on both the type or path and the field name, and canEdit gates the
			// whole dialog.
			ImgFieldRights rights = new ImgFieldRights(typeOrPath, fieldName);
			if (!rights.canEdit) SecureUtils.DenyDialog();
			
			int imgID = Conv.ToInt(Page.Request.QueryString["i"]);
			int imgIndex = Conv.ToInt(Page.Request.QueryString["x"]);

			// read and verify img info
			ImgInfo imgInfo = imgID > 0 ? ImgInfo.GetCore(imgID) : null;
			// An id that does not resolve is reset to 0, so the script receives the same id as the
			// no-image case.
			if (imgInfo == null) {
				imgID = 0;
			}
			else {
				bool rightsResult = rights.VerifyForImg(imgInfo);
				if (!rightsResult) SecureUtils.DenyDialog();
			}

			// print image name & size
			PripojImg(imgInfo);

			// remain vars in javacript
			JsUtils.RegisterJsVariable("typePath", typeOrPath);
			JsUtils.RegisterJsVariable("fieldName", fieldName);
			JsUtils.RegisterJsVariable("imgId", imgID);
			JsUtils.RegisterJsVariable("imgIdx", imgIndex);

			// register javascript
			RegisterJsLibs();

			// create form
			divAlt.Visible = rights.canEditAlt;
			// The alt input is shown only when the field rights allow editing alt text.
			mDelete.title = TextUtils.GetAdminText("Imgs/Delete");
		}

		protected void PripojImg(ImgInfo imgInfo) {
			if (imgInfo != null) {
				txAlt.Value = imgInfo.alt;
				// The preview size is fitted within the admin preview limits, and those dimensions
				// go into the ImgGet link, so the editor route returns an image already scaled to
				// the tag's width and height.
				ImgResizing.ResizeDefinition sizeDef = new ImgResizing.ResizeDefinition(0, AdminUiUtils.imgPreviewMaxWidth, 0, AdminUiUtils.imgPreviewMaxHeight);
				ImgResizing.ResizeCalculation dstSize = ImgUtils.CalculateSize(imgInfo.size, sizeDef);

				// A note is added beside the name when the stored original name was sanitized.
				string nameInfo = imgInfo.isOriginalNameSanitized ? string.Format("<span class=\"note\">{0}</span>", TextUtils.GetAdminText("/Imgs/NameChanged")) : "";

				lbImgTag.Text = string.Format("<img src=\"{0}\" width=\"{1}\" height=\"{2}\" />", ImgGet.LinkImgForEditors(imgInfo.imgID, dstSize.width, dstSize.height), dstSize.width, dstSize.height);
				// Only the original name comes from user input, so it is the only value
				// HTML-encoded here.
				lbInfo.Text = string.Format("\r\n<strong>{0}{4}</strong><span>{1} x {2} px</span><span>{3}</span>", HttpUtility.HtmlEncode(imgInfo.originalName), imgInfo.width, imgInfo.height, imgInfo.fileSizeAsText, nameInfo);
				lbSelectImg.textNode = "Imgs/SelectOtherImg";
			}
			else {
				// With no image, a placeholder text replaces the tag and the delete control is
				// hidden.
				lbImgTag.Text = string.Format("<p class=\"popis\">{0}</p>", TextUtils.GetAdminText("Imgs/NoImg"));
				lbInfo.Text = "&nbsp;";
				mDelete.Visible = false;
			}
		}

		protected void RegisterJsLibs() {
			// These values are the preview limits, the upload size limit, and the localized
			// messages and labels that the upload script reads.
			JsUtils.RegisterJsVariableOnce("imgPrevMaxW", 390);
			JsUtils.RegisterJsVariableOnce("imgPrevMaxH", 372);
			JsUtils.RegisterJsVariableOnce("maxFileLength", Glob.UpMaxFileLength);

			JsUtils.RegisterJsVariableOnce("msgTrasferingData", TextUtils.GetAdminText("/Imgs/TrasferingData"));
			JsUtils.RegisterJsVariableOnce("msgServerSaving", TextUtils.GetAdminText("/Imgs/ServerSaving"));
			JsUtils.RegisterJsVariableOnce("msgDeleteConfirm", TextUtils.GetAdminText("/Imgs/DeleteConfirm"));
			JsUtils.RegisterJsVariableOnce("msgFileTooLong", TextUtils.GetAdminText("/Imgs/FileTooLong"));
			JsUtils.RegisterJsVariableOnce("labelSave", TextUtils.GetAdminText("/Main/Save"));
			JsUtils.RegisterJsVariableOnce("labelUpload", TextUtils.GetAdminText("/Main/Upload"));

			JsJellyLib.ImgUpload.Register();
		}
		#endregion
	}
}
