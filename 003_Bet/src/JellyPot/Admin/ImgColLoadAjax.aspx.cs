/*
 * Serves the AJAX requests of bulk image upload. Each finishFile call marks one file
 * UploadFinished and makes sure one background thread runs per upload set, guarded by
 * isBackgroundProcessActive under a lock on the set. That thread saves every finished file as an
 * image and marks it Processed with its id, or Error. finishUpload promotes the remaining
 * Undefined files and starts the worker. It then polls for about 15 seconds: when the worker is
 * idle it deletes the set and returns the ids of the requested indexes, otherwise it writes
 * savingInProgres.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Drawing.Imaging;

using Bet.JellyPot.Upload;
using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.Admin
{
	public partial class ImgColLoadAjax : System.Web.UI.Page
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
			if (Strings.Compare(action, "finishFile", Case.Insenzitive))
			{
				FinishFile();
				return;
			}
			if (Strings.Compare(action, "finishUpload", Case.Insenzitive))
			{
				StartFinishProcess();
				return;
			}
			if (Strings.Compare(action, "getFileSize", Case.Insenzitive))
			{
				UploadUtils.FileSizeQuery();
				return;
			}
			UploadUtils.UploadFile();
		}

		protected void BeginUpload()
		{
			string typePath = Request["typePath"];
			string fieldName = Request["fieldName"];
			ImgFieldRights rr = new ImgFieldRights(typePath, fieldName);
			if (!rr.canEdit) UploadUtils.Deny();

			UploadUtils.StartUpload(typePath, fieldName);
		}
		/// <summary>
		/// Unknown upload ids or indexes are ignored, and the response stays empty either way.
		/// </summary>
		protected void FinishFile()
		{
			int uploadID = Conv.ToInt(Request["uploadID"]);
			int fileIdx = Conv.ToInt(Request["fileIdx"]);

			UploadSetInfo info = UploadSetInfo.GetFromCache(uploadID);

			if (info != null)
			{
				UploadSetInfo.UploadFileInfo ufi = info[fileIdx];
				if (ufi != null)
				{
					ufi.state = UploadSetInfo.FileState.UploadFinished;
					Resave(info);
				}
			}

			RedirectUtils.End();
		}
		protected void StartFinishProcess()
		{
			ErrCol ec = new ErrCol();
			List<int> ids = new List<int>();
			int uploadID = Conv.ToInt(Request["uploadID"]);
			// idxs holds the comma-separated file indexes the client wants ids for; only these are
			// reported.
			int[] idxs = Strings.SplitToInt(Request["idxs"], ",");

			UploadSetInfo info = UploadSetInfo.GetFromCache(uploadID);
			if (info == null)
				throw new ArgumentException("Invalid upload context.");

			// Files never reported through finishFile are promoted so the worker saves them too;
			// Processed and Error files keep their state.
			foreach (int idx in info.GetKeys())
			{
				if (info[idx].state == UploadSetInfo.FileState.Undefined)
					info[idx].state = UploadSetInfo.FileState.UploadFinished;
			}
			Resave(info);

			MonitorFinishProcess(info, idxs);
		}
		/// <summary>
		/// Checks the worker flag once a second for about 15 seconds. If the worker goes idle after
		/// 3 s, the result comes on about the fourth check; otherwise savingInProgres is written.
		/// </summary>
		protected void MonitorFinishProcess(UploadSetInfo uploadInfo, int[] idxs)
		{
			DateTime started = DateTime.Now;
			do
			{
				if (!uploadInfo.isBackgroundProcessActive)
				{
					CompleteUpload(uploadInfo, idxs);
					return;
				}
				//Not completed yet
				Thread.Sleep(1000);
			}
			while ((DateTime.Now - started).TotalSeconds < 15);
			Response.Write("savingInProgres");
			RedirectUtils.End();
		}
		protected void CompleteUpload(UploadSetInfo uploadInfo, int[] idxs)
		{
			uploadInfo.Delete();
			List<int> ids = new List<int>();
			foreach (int idx in idxs)
			{
				UploadSetInfo.UploadFileInfo ufi = uploadInfo[idx];
				// Failed or unknown indexes are left out, so idxs 0,1,2 with file 1 in Error
				// yields only the ids of files 0 and 2.
				if (ufi != null && ufi.state == UploadSetInfo.FileState.Processed)
				{
					ids.Add(ufi.fileID);
				}
			}
			Response.Write(Strings.Join(",", ids.ToArray()));
			RedirectUtils.End();
		}

		#region Backgroud Uploader
		/// <summary>
		/// A thread start takes a single object, so the set and the captured request info travel
		/// together.
		/// </summary>
		protected class ResaveParams
		{
			public UploadSetInfo uploadInfo { get; set; }
			public RequestInfo requestInfo { get; set; }
		}
		protected void Resave(UploadSetInfo uploadInfo)
		{
			// The flag is checked outside and again inside the lock, so at most one worker starts
			// per set. It is set before the thread starts and cleared only by the worker.
			if (uploadInfo.isBackgroundProcessActive) return;

			lock (uploadInfo)
			{
				if (uploadInfo.isBackgroundProcessActive) return;

				uploadInfo.isBackgroundProcessActive = true;
				ResaveParams rp = new ResaveParams();
				rp.requestInfo = Glob.CurrentRequest;
				rp.uploadInfo = uploadInfo;

				Thread th = new System.Threading.Thread(new ParameterizedThreadStart(ResaveInternal));
				th.Start(rp);
			}
		}

		protected void ResaveInternal(object o)
		{
			ResaveParams rp = (ResaveParams)o;
			UploadSetInfo info = rp.uploadInfo;
			bool requestIsSet = false;
			List<int> idxs = null;
			while (true)
			{
				// The scan and the flag reset hold the same lock as Resave. A file finished after
				// the last scan therefore starts a new worker instead of being missed.
				lock (info)
				{
					idxs = new List<int>();
					foreach (int idx in info.GetKeys())
					{
						if (info[idx].state == UploadSetInfo.FileState.UploadFinished)
						{
							idxs.Add(idx);
						}
					}
					if (idxs.Count == 0)
					{
						info.isBackgroundProcessActive = false;
						break;
					}
				}

				// The request info is put into the named thread slot once, before the first save.
				if (!requestIsSet)
				{
					LocalDataStoreSlot ldss = Thread.GetNamedDataSlot(ThreadSlot.RequestInfo);
					Thread.SetData(ldss, rp.requestInfo);
					requestIsSet = true;
				}

				ErrCol ec = new ErrCol();
				ImgFieldRights rr = new ImgFieldRights(info.typePath, info.fieldName);
				foreach (int idx in idxs)
				{
					UploadSetInfo.UploadFileInfo fi = info[idx];
					string path = UploadUtils.LocalTempFilePath(info.uploadID, idx);
					string alt = "";

					// Bulk images get an empty alt. Id 0 marks the file Error, and it is not
					// retried, because only UploadFinished files are scanned.
					int id = ImgDiscUtils.SaveImg(rr, path, fi.originalName, alt, ref ec);
					if (id != 0)
					{
						fi.fileID = id;
						fi.state = UploadSetInfo.FileState.Processed;
					}
					else
					{
						fi.state = UploadSetInfo.FileState.Error;
					}
				}
			}
		}
		#endregion

	}
}
