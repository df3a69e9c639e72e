using System;
using GalviRen;

namespace Bet.JellyPot
{
	public partial class FileGallery
	{
		/// <summary>
		/// Vrací id souboru v galerii podle jeho cesty (bez označení domény, od /); 0, není-li v galerii.
		/// </summary>
		public static int GetFileID(string galleryName, string fileName)
		{
			foreach (Variable v in Collection.Get(Language.Empty, galleryName))
			{
				FileInfo fi = FileInfo.Get(Language.Empty, v.GetField("item"));
				if (fi != null && Strings.Compare(fi.fullName, fileName, Case.Insenzitive))
					return fi.fileID;
			}
			return 0;
		}
	}
}
