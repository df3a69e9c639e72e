/*
 * Serves the AJAX requests of the simple image upload in the admin. OnLoad calls
 * PageUtils.Expires, checks that admin is enabled and that the user is an editor, then picks a
 * handler from the action parameter, compared case-insensitively. startUpload opens an upload for
 * a type path and field, and finishUpload turns the cached upload into a saved image. altEdit
 * changes the alt text and link of an existing image, and sizeQuery and every other value go to
 * UploadUtils. The startUpload, finishUpload and altEdit handlers check ImgFieldRights for the
 * field before acting.
 */
using System;
using System.Linq;
using System.Web;
using Bet.AppBase.UI;
using System.Web.UI;
using GalviRen;
using System.Net;
using Bet.JellyPot.Upload;



namespace Bet.JellyPot.Admin
{
	public class ImgSimpleLoadAjax : Page
	{
		protected override void OnLoad(EventArgs e)
		{
			PageUtils.Expires();

			if (!Glob.IsAdminEnabled)
			{
				UploadUtils.Deny();
			}

			if (!Glob.User.rights.isEditor)
			{
				UploadUtils.Deny();
			}

			string action = this.Page.Request["action"];

			if (Strings.Compare(action, "startUpload", Case.Insenzitive))
			{
				BeginUpload();
			}
			else if (Strings.Compare(action, "sizeQuery", Case.Insenzitive))
			{
				UploadUtils.FileSizeQuery();
			}
			else if (Strings.Compare(action, "finishUpload", Case.Insenzitive))
			{
				FinishUpload();
			}
			else if (Strings.Compare(action, "altEdit", Case.Insenzitive))
			{
				AltEdit();
			}
			else
			{
				// A missing or unknown action value falls through to the file upload itself.
				UploadUtils.UploadFile();
			}
		}

		protected void BeginUpload()
		{
			string typePath = this.Page.Request["typePath"];
			string fieldName = this.Page.Request["fieldName"];

			ImgFieldRights fr = new ImgFieldRights(typePath, fieldName);
			if (!fr.canEdit)
			{
				UploadUtils.Deny();
			}

			UploadUtils.StartUpload(typePath, fieldName);
		}

		protected void FinishUpload()
		{
			ErrCol err = new ErrCol();
			int imgID = 0;

			bool inProgress = true;

			// A missing cache entry adds one error and skips the save, so the response becomes the
			// error JSON below.
			int uploadID = Conv.ToInt(this.Page.Request["uploadID"]);
			var us = UploadSetInfo.GetFromCache(uploadID);
			if (us == null)
			{
				err.Add("Object not found - Ex 95");
				inProgress = false;
			}

			if (inProgress)
			{
				ImgFieldRights rights = new ImgFieldRights(us.typePath, us.fieldName);
				if (!rights.canEdit)
				{
					UploadUtils.Deny();
				}

				// Only a set holding one file under key 0 is accepted, and index 0 gives both the
				// temp file path and the original name; keys {0, 1} or {3}, for example, throw.
				int[] keys = us.GetKeys();
				if (keys.Length == 1 && keys[0] == 0)
				{
					int idx = 0;
					string filePath = UploadUtils.LocalTempFilePath(us.uploadID, idx);
					string ct = this.Page.Request["ct"];
					// The extension of the saved image comes from the ct content type sent by the
					// client.
					string mimeExt = ImgUtils.MimeToExt(ct);

					string alt = Conv.ToStringN(this.Page.Request["alt"]);
					string linkUrl = Conv.ToStringN(this.Page.Request["li"]);

					int width = Conv.ToInt(this.Page.Request["w"]);
					int height = Conv.ToInt(this.Page.Request["h"]);

					imgID = ImgDiscUtils.SaveSimpleImg(rights, filePath, us[0].originalName, mimeExt, alt, linkUrl, width, height, ref err);
				}
				else
				{
					throw new WrongImplementationException("Ex 113");
				}

				// The upload set is deleted after the save attempt, whether or not SaveSimpleImg
				// added errors.
				us.Delete();
			}

			// No error together with imgID 0 means the save gave no result. Otherwise, errors go
			// out as JSON with the errMsg lines joined by <br /> and HTTP 409, and success writes
			// only the new image ID as plain text.
			if (err.Count == 0 && imgID == 0)
			{
				throw new WrongImplementationException("Ex 115");
			}
			else
			{
				if (err.Count > 0)
				{
					//write error json
					Json j = new Json();
					j["errMsg"] = Strings.Join("<br />", err.errMsgs);
					Page.Response.StatusCode = (int)HttpStatusCode.Conflict;
					Page.Response.Write(j.ToString());
				}
				else
				{
					this.Page.Response.Write(imgID.ToString());
				}
				RedirectUtils.End();
			}
		}

		/// <summary>
		/// Page for ajax request - finish upload = edit alt
		/// </summary>
		protected void AltEdit()
		{
			string typePath = this.Page.Request["typePath"];
			string fieldName = this.Page.Request["fieldName"];
			int imgId = Conv.ToInt(this.Page.Request["imgId"]);

			string alt = Conv.ToStringN(this.Page.Request["alt"]);
			string linkUrl = Conv.ToStringN(this.Page.Request["li"]);

			int width = Conv.ToInt(this.Page.Request["w"]);
			int height = Conv.ToInt(this.Page.Request["h"]);

			ImgFieldRights rights = new ImgFieldRights(typePath, fieldName);
			if (!rights.canEdit)
			{
				UploadUtils.Deny();
			}

			ImgInfo img = ImgInfo.GetCore(imgId);
			if (img == null)
			{
				RedirectUtils.End();
			}

			// Besides the field rights, the image itself must pass VerifyForImg for that field.
			bool match = rights.VerifyForImg(img);
			if (!match)
			{
				UploadUtils.Deny();
			}

			// For fields without alt or link editing, the stored values are kept, so posted alt or
			// li values are ignored.
			if (!rights.canEditAlt)
			{
				alt = img.alt;
			}
			if (!rights.isClickable)
			{
				linkUrl = img.linkUrl;
			}

			// Width and height are written only for SWF images; other images update only alt and
			// link.
			if (img.isSWF)
			{
				ImgDbUtils.EditSimpleImg(img.imgID, alt, linkUrl, width, height);
			}
			else
			{
				ImgDbUtils.Edit(img.imgID, alt, linkUrl);
			}

			RedirectUtils.End();
		}
	}
}
