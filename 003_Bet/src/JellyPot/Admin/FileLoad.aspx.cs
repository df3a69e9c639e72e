/*
 * Builds the dialog for picking, replacing or deleting the one file held by a file field. OnLoad
 * checks admin mode, the editor role and the rights for the field named in the query string. It
 * loads the current file when a positive id is given and fills the labels through CreateFileLabel.
 * It then passes the field identity, file id, index and messages to the client upload script.
 */
using System;
using System.IO;
using Bet.JellyPot.Upload;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.Admin
{
	public partial class FileLoad : System.Web.UI.Page
	{
		protected Span lbInfo;
		protected Span lbFileIcon;
		protected Div divAlt;
		protected Input txAlt;
		protected Text lbSelectFile;
		protected Span mDelete;

		protected override void OnLoad(EventArgs e)
		{
			// The checks go from general to specific: admin mode, then editor role, then rights
			// for this type path and field.
			if (!Glob.IsAdminEnabled) SecureUtils.DenyDialog();

			if (!Glob.User.rights.isEditor) SecureUtils.DenyDialog();

			// The converted t value is used both for the rights check and for the script variable,
			// so the client receives the converted form.
			string typePath = PathUtils.PrelozNaZavorky(Conv.ToStringN(Request.QueryString["t"]));
			string fieldName = Conv.ToStringN(Request.QueryString["f"]);
			FileFieldRights ffr = new FileFieldRights(typePath, fieldName);
			if (!ffr.canEdit) SecureUtils.DenyDialog();

			divAlt.Visible = ffr.canEditAlt;

			int fieldVal = Conv.ToInt(Request.QueryString["i"]);
			// x is not used on the server; it is only handed to the script as fileIdx.
			int fileIdx = Conv.ToInt(Request.QueryString["x"]);
			FileInfo fileInfo = null;
			if (fieldVal > 0) fileInfo = FileInfo.Get(fieldVal);
			// A missing, zero or unknown id becomes 0, so the script gets fileId 0 and the label
			// shows no file. An existing file must also pass VerifyForFile for this field.
			if (fileInfo == null)
			{
				fieldVal = 0;
			}
			else
			{
				bool canEdit = ffr.VerifyForFile(fileInfo);
				if (!canEdit) SecureUtils.DenyDialog();
			}
			CreateFileLabel(fileInfo);

			JsUtils.RegisterJsVariable("typePath", typePath);
			JsUtils.RegisterJsVariable("fieldName", fieldName);
			JsUtils.RegisterJsVariable("fileId", fieldVal);
			JsUtils.RegisterJsVariable("fileIdx", fileIdx);
			RegisterJsLibs();

			mDelete.title = TextUtils.GetAdminText("Files/Delete");
		}

		/// <summary>
		/// With a file, fills the alt input and the info block and switches the select label.
		/// Without one, it shows a blank info line and the no-file text, and hides the delete
		/// button.
		/// </summary>
		protected void CreateFileLabel(FileInfo fileInfo)
		{
			if (fileInfo != null)
			{
				txAlt.Value = fileInfo.alt;

				string nameChanged = fileInfo.isOriginalNameSanitized ? string.Format("<span class=\"note\">{0}</span>", TextUtils.GetAdminText("/Files/NameChanged")) : "";
				string downloadLink = string.Format("<a class=\"downloadLink\" href=\"{0}\">{1}</a>", FileGet.LinkForEditors(fileInfo.fileID), TextUtils.GetAdminText("Files/Download"));
				// Placeholder order: {0} original name and {4} sanitized-name note inside strong,
				// {1} size, {2}: {3} server name, {5} download link. Only the two names are
				// HTML-encoded.
				lbInfo.Text = string.Format("<strong>{0}{4}</strong><span>{1}</span><br />{2}: {3}<br />{5}",
					System.Web.HttpUtility.HtmlEncode(fileInfo.originalName), fileInfo.fileSizeAsText, TextUtils.GetAdminText("Files/ServerName"), System.Web.HttpUtility.HtmlEncode(fileInfo.nameOnServer), nameChanged, downloadLink);
				lbFileIcon.Text = AdminUiUtils.PreviewFileIcon(fileInfo.ext);

				lbSelectFile.textNode = "Files/SelectOtherFile";
			}
			else
			{
				lbInfo.Text = "&nbsp;";
				lbFileIcon.Text = TextUtils.GetAdminText("Files/NoFile");
				mDelete.Visible = false;
			}
		}

		protected void RegisterJsLibs()
		{
			JsUtils.RegisterJsVariableOnce("maxFileLength", Glob.UpMaxFileLength);
			JsUtils.RegisterJsVariableOnce("msgTrasferingData", TextUtils.GetAdminText("/Files/TrasferingData"));
			JsUtils.RegisterJsVariableOnce("msgServerSaving", TextUtils.GetAdminText("/Files/ServerSaving"));
			JsUtils.RegisterJsVariableOnce("msgDeleteConfirm", TextUtils.GetAdminText("/Files/DeleteConfirm"));
			JsUtils.RegisterJsVariableOnce("msgNoFile", TextUtils.GetAdminText("/Files/NoFile"));
			JsUtils.RegisterJsVariableOnce("msgFileTooLong", TextUtils.GetAdminText("/Files/FileTooLong"));
			JsUtils.RegisterJsVariableOnce("labelSave", TextUtils.GetAdminText("/Main/Save"));
			JsUtils.RegisterJsVariableOnce("labelUpload", TextUtils.GetAdminText("/Main/Upload"));
			JsJellyLib.FileUpload.Register();
		}
	}
}
