/*
 * Serves the three steps of a chunked upload. StartUpload checks the size limit, creates an empty
 * temp file under a new random id and answers with that id. UploadFile appends one posted chunk
 * and answers with the new length. FileSizeQuery answers with the current length. The later two
 * steps find their state through the fileID request value and the cache entry kept by
 * UploadFileJQInfo.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Web;

using GalviRen;

namespace Bet.JellyPot.UploadFileJQ
{
	/// <summary>
	/// Upload souboru po částech z formulářů (control FileJQ, stránka Frontend.FileJQLoadAjax).
	/// Na rozdíl od Bet.JellyPot.Upload.UploadUtils (admin) jde vždy o jeden soubor bez typu a pole.
	/// </summary>
	public static class UploadUtils
	{
		/// <summary>
		/// Serialises picking an id and creating its file, so two concurrent starts cannot settle
		/// on the same free name between the existence check and the creation.
		/// </summary>
		static object lockCreateFile = new object();

		public static string LocalTempFilePath(int fileID)
		{
			// Ids are zero-padded to eight digits, for example 42 gives jq_00000042.tmp.
			return string.Format("{0}/jq_{1:00000000}.tmp", Glob.UpTempLocalPath, fileID);
		}

		/// <summary>Založí dočasný soubor a vrátí jeho id, nebo odmítne upload (409).</summary>
		public static void StartUpload(bool feasible, string fileName, long size, string inputName)
		{
			// The limit is in kilobytes, and 0 or less disables it. For example, a limit of 2048
			// accepts up to 2,097,152 bytes, and 1024L keeps the product a long.
			if (Glob.UpMaxFileLength > 0 && size > Glob.UpMaxFileLength * 1024L)
				feasible = false;
			if (!feasible)
				Deny("NotAccepted");

			Directory.CreateDirectory(Glob.UpTempLocalPath);

			int newFileID;
			lock (lockCreateFile)
			{
				RandomNumberGenerator rnd = RandomNumberGenerator.Create();
				byte[] rndBytes = new byte[4];
				do
				{
					rnd.GetBytes(rndBytes);
					// Maps a random 32-bit value into 1..99999998, which fits the eight-digit
					// pattern. For example, a raw 99999998 leaves remainder 0 and gives id 1.
					newFileID = (int)(BitConverter.ToUInt32(rndBytes, 0) % 99999998) + 1;
				}
				while (File.Exists(LocalTempFilePath(newFileID)));

				// CreateNew leaves an empty file for the chunks to append to, and it throws if
				// that name exists.
				using (FileStream stream = File.Open(LocalTempFilePath(newFileID), FileMode.CreateNew))
				{
					stream.Close();
				}
			}

			UploadFileJQInfo.SaveToCache(new UploadFileJQInfo(newFileID, fileName, size, inputName));

			HttpContext.Current.Response.Write(newFileID.ToString());
			RedirectUtils.End();
		}

		/// <summary>Připojí poslanou část k dočasnému souboru a vrátí jeho novou délku.</summary>
		public static void UploadFile()
		{
			UploadFileJQInfo upInfo = GetInfo();
			if (HttpContext.Current.Request.Files.Count != 1)
				throw new HttpRequestValidationException("Attempt to upload chunked file containing more than one fragment per request");

			Stream inputStream = HttpContext.Current.Request.Files[0].InputStream;
			using (FileStream outputStream = new FileStream(LocalTempFilePath(upInfo.fileID), FileMode.Append, FileAccess.Write))
			{
				inputStream.CopyTo(outputStream);
			}

			// The length is reread after appending, so it covers every chunk so far. If it exceeds
			// the announced size, the request is answered with 409 FileTooLong.
			long newLength = upInfo.fileSize;
			if (newLength > upInfo.estFileSize)
				Deny("FileTooLong");

			HttpContext.Current.Response.Write(newLength);
			RedirectUtils.End();
		}

		/// <summary>Vrátí dosud nahranou délku souboru.</summary>
		public static void FileSizeQuery()
		{
			UploadFileJQInfo upInfo = GetInfo();

			HttpContext.Current.Response.Write(upInfo.fileSize);
			RedirectUtils.End();
		}

		private static UploadFileJQInfo GetInfo()
		{
			// An id with no cache entry, for example one idle past the 15-minute expiry, leads to
			// the exception below.
			UploadFileJQInfo upInfo = UploadFileJQInfo.GetFromCache(Conv.ToInt(HttpContext.Current.Request["fileID"]));
			if (upInfo == null)
				throw new ArgumentException("Invalid upload context.");
			return upInfo;
		}

		private static void Deny(string reason)
		{
			// The client sees the rejection as status 409 with a one-word reason such as
			// NotAccepted or FileTooLong.
			HttpContext.Current.Response.StatusCode = 409;
			HttpContext.Current.Response.Write(reason);
			RedirectUtils.End();
		}
	}
}
