/*
 * Keeps the state of one upload session in the cache: its ID, type path, field name and a map from
 * file index to per-file info. Entries expire 15 minutes after their last access, and the removal
 * callback deletes that session's temporary files. Callers register each file through
 * VerifyOrAddFile. The first call for an index records the name, and later calls check against it.
 * The name is public read-only and is set only through the nested _UploadFileInfo subclass.
 */
using System;
using System.Collections.Generic;
using System.Web.Caching;

using GalviRen;
using Bet.AppBase;

namespace Bet.JellyPot.Upload
{
	public class UploadSetInfo
	{
		/// <summary>
		/// Keyed by the client's file index; entries are added only by AddFile.
		/// </summary>
		protected Dictionary<int, UploadFileInfo> files;
		

		public DateTime createTime
		{
			get; protected set;
		}

		public int uploadID
		{
			get; protected set;
		}

		public string typePath
		{
			get; protected set;
		}

		public string fieldName
		{
			get; protected set;
		}

		public bool isBackgroundProcessActive
		{
			get;
			set;
		}

		
		/// <returns>null if not defined</returns>
		public UploadFileInfo this[int idx]
		{
			get
			{
				if (files.ContainsKey(idx))
					return files[idx];
				else
					return null;
			}
		}

		public void AddFile(int idx, string name)
		{
			_UploadFileInfo u = new _UploadFileInfo();
			u._name = name;
			files.Add(idx, u);
		}


		/// <summary>
		/// Returns true when the index is new (and registers it), or when the stored name matches
		/// ignoring case, e.g. "A.txt" then "a.TXT".
		/// </summary>
		public bool VerifyOrAddFile(int idx, string name)
		{
			bool res = true;


			string name2 = null;
			if (this[idx] != null)
				name2 = this[idx].originalName;
			
			// A stored null name counts as absent, so AddFile runs again and Dictionary.Add throws
			// for the existing key.
			if (name2 == null)
				AddFile(idx, name);
			else
				res = Strings.Compare(name, name2, Case.Insenzitive);

			return res;
		}


		public int[] GetKeys()
		{
			List<int> lst = new List<int>(files.Keys);
			return lst.ToArray();
		}



		/////////////////////////////////////////////////////////

		public UploadSetInfo(int uploadID, string typePath, string fieldName)
		{
			this.createTime = DateTime.Now;
			this.uploadID = uploadID;
			this.typePath = typePath;
			this.fieldName = fieldName;
			this.files = new Dictionary<int, UploadFileInfo>();
		}

		public static void SaveToCache(UploadSetInfo upInfo)
		{
			// The sliding expiry restarts on each read; NotRemovable stops memory-pressure
			// eviction but not expiry.
			CacheManager.SaveSliding(Ca.UploadInfo, upInfo.uploadID, upInfo, TimeSpan.FromMinutes(15), CacheItemPriority.NotRemovable, Remove);
		}

		public static UploadSetInfo GetFromCache(int uploadID)
		{
			return (UploadSetInfo)CacheManager.Get(Ca.UploadInfo, uploadID);
		}

		protected static void Remove(string key, object value, CacheItemRemovedReason reason)
		{
			UploadSetInfo uInfo = (UploadSetInfo)value;
			// Runs for every removal reason, including Delete.
			UploadUtils.DeleteTempFiles(uInfo.uploadID);
		}

		public void Delete()
		{
			CacheManager.Remove(Ca.UploadInfo, uploadID);
		}

		public class UploadFileInfo
		{
			public string originalName
			{
				get; protected set;
			}

			public FileState state
			{
				get; set;
			}

			public int fileID
			{
				get; set;
			}

			protected UploadFileInfo()
			{
				state = FileState.Uploading;
			}
		}

		protected class _UploadFileInfo : UploadFileInfo
		{
			public string _name
			{
				set { originalName = value; }
			}
			
			public _UploadFileInfo() { }
		}

		public enum FileState
		{
			Uploading = 0,
			UploadFinished = 1,
			Processed = 2,
			Error = 3,
			/// <summary>
			/// Aliases Uploading, so default(FileState) is both.
			/// </summary>
			Undefined = Uploading,
		}
	}
}
