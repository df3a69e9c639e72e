/*
 * Runs chunked uploads on disk, one temp file per session and file index. StartUpload picks a
 * random unused session ID under a lock and reserves it with an empty file. It then caches an
 * UploadSetInfo and writes the ID back to the client. UploadFile appends one posted chunk to the
 * matching temp file and replies with the new size. FileSizeQuery reports that size without
 * writing. Cache expiry calls DeleteTempFiles to remove every file of a session.
 */
using System;
using System.Text;
using System.Security.Cryptography;

using GalviRen;
using Bet.AppBase.UI;
using Bet.JellyPot;
using System.IO;

using System.Web;

namespace Bet.JellyPot.Upload
{
	public static class UploadUtils
	{
		/// <summary>
		/// Serialises picking an ID and creating its placeholder, so two concurrent starts cannot
		/// claim the same ID.
		/// </summary>
		static object lockCreateFile = new object();


		public static string LocalTempFilePath(int uploadID, int fileIdx)
			{
				// Both numbers are zero-padded to eight digits, e.g. ID 42 and index 3 give
				// 00000042_00000003.tmp.
				string res = string.Format("{0}/{1:00000000}_{2:00000000}.tmp", Glob.UpTempLocalPath, uploadID, fileIdx);
				return res;
			}
		

		public static string FileMask(int uploadID)
		{
			// Matches every file index of one session; used both for the collision check and for
			// cleanup.
			return string.Format("{0:00000000}_????????.tmp", uploadID);
		}

		public static void DeleteTempFiles(int uploadID)
		{
			try
			{
				string path = Glob.UpTempLocalPath;
				string[] fi = Directory.GetFiles(path, FileMask(uploadID));
				foreach(string fileName in fi)
					System.IO.File.Delete(Path.Combine(path, fileName));
			} 
			catch
			{ }			
		}


		public static void StartUpload(string typePath, string fieldName)
		{
			Directory.CreateDirectory(Glob.UpTempLocalPath);

			int newUploadID;
			UploadSetInfo upInfo;
			lock (lockCreateFile)
			{
				newUploadID = -1;

				
					RandomNumberGenerator rnd = RandomNumberGenerator.Create();
					byte[] rndBytes = new byte[4];
					string localPath;

					while (newUploadID == -1)
					{
						rnd.GetBytes(rndBytes);
						// The modulo gives 0..99999997 and +1 gives 1..99999998, so the result is
						// never -1 and fits eight digits; e.g. 100000000 maps to 3.
						newUploadID = (int)(BitConverter.ToUInt32(rndBytes, 0) % 99999998) + 1;

						string fileMask = UploadUtils.FileMask(newUploadID);
						string[] fi = Directory.GetFiles(Glob.UpTempLocalPath, fileMask);
						if (fi.Length > 0)
							newUploadID = -1;

					}

					localPath = LocalTempFilePath(newUploadID, 0);
					// CreateNew throws if the file exists; the empty index-0 file reserves the ID
					// on disk.
					using (FileStream stream = File.Open(localPath, FileMode.CreateNew))
					{
						stream.Close();
					}
			}

			upInfo = new UploadSetInfo(newUploadID, typePath, fieldName);
			UploadSetInfo.SaveToCache(upInfo);

			// The response body is the bare ID, which the client must send back as uploadID.
			HttpContext.Current.Response.Write(newUploadID.ToString());
			RedirectUtils.End();
		}

		public static void UploadFile()
		{
			int uploadID = Conv.ToInt(HttpContext.Current.Request["uploadID"]);
			int fileIdx = Conv.ToInt(HttpContext.Current.Request["fileIdx"]);
			
			UploadSetInfo upInfo = UploadSetInfo.GetFromCache(uploadID);
			if (upInfo == null)
				throw new ArgumentException("Invalid upload context.");

			string name = HttpContext.Current.Request["fileName"];
			UploadPartialFile(upInfo, fileIdx, name);

			string localPath = UploadUtils.LocalTempFilePath(upInfo.uploadID, fileIdx);
			long newLength = 0;
			try
			{
				System.IO.FileInfo f = new System.IO.FileInfo(localPath);
				newLength = f.Length;
			} 
			catch
			{ }


			// The limit is in units of 1024 bytes and is off when 0 or less, e.g. 500 means 512000
			// bytes. It is checked after the chunk is already appended.
			if (Glob.UpMaxFileLength > 0)
				if (newLength > Glob.UpMaxFileLength * 1024)
					DenyFileTooLong();

			HttpContext.Current.Response.Write(newLength);
			RedirectUtils.End();
		}

		public static void FileSizeQuery()
		{
			int uploadID = Conv.ToInt(HttpContext.Current.Request["uploadID"]);
			int fileIdx = Conv.ToInt(HttpContext.Current.Request["fileIdx"]);

			UploadSetInfo upInfo = UploadSetInfo.GetFromCache(uploadID);
			if (upInfo == null)
				throw new ArgumentException("Invalid upload context.");

			string localPath = UploadUtils.LocalTempFilePath(upInfo.uploadID, fileIdx);
			long newLength = 0;
			try
			{
				System.IO.FileInfo f = new System.IO.FileInfo(localPath);
				newLength = f.Length;
			}
			catch
			{ }

			// Reports 0 when the temp file does not exist yet.
			HttpContext.Current.Response.Write(newLength);
			RedirectUtils.End();
		}

		private static void UploadPartialFile(UploadSetInfo upInfo, int fileIdx, string originaFileName)
		{
			if (HttpContext.Current.Request.Files.Count != 1)
				throw new HttpRequestValidationException("Attempt to upload chunked file containing more than one fragment per request");

			// A chunk is rejected if its index was first registered under a different name.
			bool nameFits = upInfo.VerifyOrAddFile(fileIdx, originaFileName);
			if (!nameFits)
				throw new ArgumentException("Invalid file index.");

			string localPath = UploadUtils.LocalTempFilePath(upInfo.uploadID, fileIdx);

			// v append modu se da otvret i non-existing file (bude se chovat jako create)
			// ovsem  na http://support.microsoft.com/?scid=131898&x=10&y=22

			Stream inputStream = HttpContext.Current.Request.Files[0].InputStream;
			// Append creates the file if missing, so chunks are stored in the order the requests
			// arrive.
			using (FileStream outputStream = new FileStream(localPath, FileMode.Append, FileAccess.Write))
			{
				byte[] buffer = new byte[1024];
				int dataLength = inputStream.Read(buffer, 0, 1024);
				while (dataLength > 0)
				{
					outputStream.Write(buffer, 0, dataLength);
					dataLength = inputStream.Read(buffer, 0, 1024);
				}
				outputStream.Flush();
				outputStream.Close();
			}
		}

		public static void Deny()
		{
			HttpContext.Current.Response.StatusCode = 403;
			RedirectUtils.End();
		}

		public static void DenyFileTooLong()
		{
			// Ends with Response.End directly, and the client reads the "FileTooLong" body.
			HttpContext.Current.Response.StatusCode = 409;
			HttpContext.Current.Response.Write("FileTooLong");
			HttpContext.Current.Response.End();
		}

	}
}
