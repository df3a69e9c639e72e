/*
 * Builds the bulk image upload dialog for an image field. It reads the type path t, the field f
 * and an optional target d. It checks admin mode, the editor role and the image field rights, then
 * passes the names, messages and bulk-upload script to the client.
 */
using System;
using Bet.JellyPot.Upload;
using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.Admin
{
	public partial class ImgColLoad : System.Web.UI.Page
	{
		protected override void OnLoad(EventArgs e)
		{
			if (!Glob.IsAdminEnabled) SecureUtils.DenyDialog();

			if (!Glob.User.rights.isEditor) SecureUtils.DenyDialog();

			string typePath = PathUtils.PrelozNaZavorky(Conv.ToStringN(Request.QueryString["t"]));
			string fieldName = Conv.ToStringN(Request.QueryString["f"]);
			string destFieldName = Conv.ToStringN(Request.QueryString["d"]);
			// An empty d falls back to f. Rights are checked against f only; d is just handed to
			// the script.
			if (destFieldName == "") destFieldName = fieldName;

			ImgFieldRights rr = new ImgFieldRights(typePath, fieldName);
			if (!rr.canEdit) SecureUtils.DenyDialog();

			JsUtils.RegisterJsVariable("typePath", typePath);
			JsUtils.RegisterJsVariable("fieldName", fieldName);
			JsUtils.RegisterJsVariable("destFieldName", destFieldName);
			RegisterJsLibs();
		}

		protected void RegisterJsLibs()
		{
			JsJellyLib.ImgColUpload.Register();
			JsUtils.RegisterJsVariableOnce("msgErrCreateThumb", TextUtils.GetAdminText("/Imgs/Bulk/ErrCreateThumb"));
			JsUtils.RegisterJsVariableOnce("msgStartingTransfer", TextUtils.GetAdminText("/Imgs/Bulk/StartingTransfer"));
			JsUtils.RegisterJsVariableOnce("msgTrasferingData", TextUtils.GetAdminText("/Imgs/TrasferingData"));
			JsUtils.RegisterJsVariableOnce("msgServerSaving", TextUtils.GetAdminText("/Imgs/ServerSaving"));
			JsUtils.RegisterJsVariableOnce("msgTryAgain", TextUtils.GetAdminText("/Imgs/TryAgain"));
			JsUtils.RegisterJsVariableOnce("msgDeleteConfirm", TextUtils.GetAdminText("/Imgs/Bulk/DeleteConfirm"));
			JsUtils.RegisterJsVariableOnce("msgFileTooLong", TextUtils.GetAdminText("/Imgs/FileTooLong"));
		}
	}
}
