/*
 * Answers the AJAX requests of the single-file upload dialog. OnLoad turns off caching, checks
 * admin mode and the editor role, then dispatches on a case-insensitive action; an absent or
 * unknown action goes to UploadUtils.UploadFile. startUpload opens an upload set for a type path
 * and field. finishUpload saves that set's single temp file and writes the new file id. altEdit
 * changes a stored file's alt text.
 */
using System;
using System.IO;
using System.Web.UI.HtmlControls;

using Bet.JellyPot.Upload;
using GalviRen;
using Bet.AppBase;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin
{
	public partial class FileLoadAjax : System.Web.UI.Page
	{
		protected override void OnLoad(EventArgs e)
		{
			PageUtils.Expires();

			if (!Glob.IsAdminEnabled) UploadUtils.Deny();

			if (!Glob.User.rights.isEditor) UploadUtils.Deny();

			string action = Request["action"];
			if (Strings.Compare(action, "startUpload", Case.Insenzitive))
			{
				BeginUpload();
				return;
			}
			if (Strings.Compare(action, "sizeQuery", Case.Insenzitive))
			{
				UploadUtils.FileSizeQuery();
				return;
			}
			if (Strings.Compare(action, "finishUpload", Case.Insenzitive))
			{
				FinishUpload();
				return;
			}
			if (Strings.Compare(action, "altEdit", Case.Insenzitive))
			{
				AltEdit();
				return;
			}
			UploadUtils.UploadFile();
		}

		protected void BeginUpload()
		{
			string typePath = Request["typePath"];
			string fieldName = Request["fieldName"];
			FileFieldRights rr = new FileFieldRights(typePath, fieldName);
			if (!rr.canEdit) UploadUtils.Deny();

			UploadUtils.StartUpload(typePath, fieldName);
		}
		/// <summary>
		/// Rights are checked again from the typePath and fieldName kept in the cached set, not
		/// from the request. A missing set gives HTTP 409 with a JSON errMsg; success writes the id
		/// as plain text.
		/// </summary>
		protected void FinishUpload()
		{
			ErrCol ec = new ErrCol();
			int id = 0;
			bool canProceed = true;

			int uploadID = Conv.ToInt(Request["uploadID"]);
			string alt = Request["alt"];
			UploadSetInfo info = UploadSetInfo.GetFromCache(uploadID);
			if (info == null)
			{
				ec.Add("Object not found - Ex 95");
				canProceed = false;
			}
			if (canProceed)
			{
				FileFieldRights rr = new FileFieldRights(info.typePath, info.fieldName);
				if (!rr.canEdit) UploadUtils.Deny();

				int[] keys = info.GetKeys();
				// Only a set whose keys are exactly [0] is saved; keys such as [0, 1] or [1]
				// throw.
				if (keys.Length == 1 && keys[0] == 0)
				{
					int fileIdx = 0;
					string path = UploadUtils.LocalTempFilePath(info.uploadID, fileIdx);
					id = FileDiscUtils.SaveFile(rr, path, info[fileIdx].originalName, alt);
				}
				else
				{
					throw new GalviRen.WrongImplementationException("Ex 119");
				}
				info.Delete();
			}

			// No error together with id 0 means SaveFile returned 0, which is treated as an
			// implementation error.
			if (ec.Count == 0 && id == 0)
				throw new GalviRen.WrongImplementationException("Ex 128");

			if (ec.Count > 0)
			{
				Json j = new Json();
				j["errMsg"] = Strings.Join("<br />", ec.errMsgs);
				this.Response.StatusCode = 409;
				this.Response.Write(j.ToString());
			}
			else
			{
				this.Response.Write(id.ToString());
			}

			RedirectUtils.End();
		}
		/// <summary>
		/// Needs both canEdit and canEditAlt on the field, and VerifyForFile on the file itself,
		/// before the alt text is written.
		/// </summary>
		protected void AltEdit()
		{
			string typePath = Request["typePath"];
			string fieldName = Request["fieldName"];
			int fileId = Conv.ToInt(Request["fileId"]);
			FileFieldRights rr = new FileFieldRights(typePath, fieldName);
			if (!rr.canEdit) UploadUtils.Deny();

			if (!rr.canEditAlt) UploadUtils.Deny();

			FileInfo fi = FileInfo.Get(fileId);
			if (fi == null)
				RedirectUtils.End();

			bool canEdit = rr.VerifyForFile(fi);
			if (!canEdit) UploadUtils.Deny();

			string alt = Request["alt"];
			FileDbUtils.EditAltText(fileId, alt);
			RedirectUtils.End();
		}
	}
}
