/*
 * Tracks one chunked upload. Its identity, the size the client announced and the creation time
 * live in this object, while the bytes received so far live in a temp file named from fileID. The
 * object is kept in the cache with a 15-minute sliding expiry, and Remove is passed along as the
 * removal callback that deletes the temp file. fileSize rereads the temp file's length on every
 * access.
 */
using System;
using System.IO;
using System.Web.Caching;

using Bet.AppBase;

namespace Bet.JellyPot.UploadFileJQ
{
	/// <summary>Soubor nahrávaný po částech z formuláře (control FileJQ), drží se v cache.</summary>
	public class UploadFileJQInfo
	{
		public int fileID
		{
			get; protected set;
		}

		public string originalName
		{
			get; protected set;
		}

		/// <summary>Velikost ohlášená klientem při zahájení uploadu.</summary>
		public long estFileSize
		{
			get; protected set;
		}

		public string inputName
		{
			get; protected set;
		}

		public DateTime createTime
		{
			get; protected set;
		}

		/// <summary>Dosud nahraná velikost (dočasný soubor).</summary>
		public long fileSize
		{
			get
			{
				string path = UploadUtils.LocalTempFilePath(fileID);
				// A missing temp file reports 0 instead of being opened.
				return File.Exists(path) ? new System.IO.FileInfo(path).Length : 0;
			}
		}

		/// <summary>Soubor je celý nahraný.</summary>
		public bool isFileOk
		{
			// The upload counts as complete only on an exact match with the announced size. For
			// example, 1000 announced and 1000 received gives true, while 999 received or no file
			// gives false.
			get { return File.Exists(UploadUtils.LocalTempFilePath(fileID)) && fileSize == estFileSize; }
		}

		public UploadFileJQInfo(int fileID, string originalName, long estFileSize, string inputName)
		{
			this.createTime = DateTime.Now;
			this.fileID = fileID;
			this.originalName = originalName;
			this.estFileSize = estFileSize;
			this.inputName = inputName;
		}

		/// <summary>Zkopíruje nahraný soubor na místo určené pathInfo.</summary>
		public void SaveAs(PathInfo pathInfo)
		{
			Directory.CreateDirectory(pathInfo.fullDirLocalPath);
			// File.Copy without an overwrite argument throws if the target already exists. The
			// temp file is left in place and goes only when the cache entry is removed.
			File.Copy(UploadUtils.LocalTempFilePath(fileID), pathInfo.fullLocalName);
		}

		public static void SaveToCache(UploadFileJQInfo upInfo)
		{
			CacheManager.SaveSliding(Ca.UploadJFileInfo, upInfo.fileID, upInfo, TimeSpan.FromMinutes(15), CacheItemPriority.NotRemovable, Remove);
		}

		public static UploadFileJQInfo GetFromCache(int fileID)
		{
			return (UploadFileJQInfo)CacheManager.Get(Ca.UploadJFileInfo, fileID);
		}

		protected static void Remove(string key, object value, CacheItemRemovedReason reason)
		{
			UploadFileJQInfo upInfo = (UploadFileJQInfo)value;
			try
			{
				// Any exception from the delete is swallowed, so an already missing or locked file
				// ends the callback quietly.
				File.Delete(UploadUtils.LocalTempFilePath(upInfo.fileID));
			}
			catch
			{ }
		}
	}
}
