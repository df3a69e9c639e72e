using System;
using GalviRen;
using Bet.JellyPot.Admin;

namespace Bet.JellyPot
{
	/// <summary>
	/// Třída pro práci s galeriíí a soubory. 
	/// Galerie jsou pojmenované kolekce souborů.
	/// </summary>
	public partial class FileGallery
	{

		/// <summary>
		/// Kontroluje existenci souboru ve výchozí galerii.
		/// </summary>
		/// <param name="fileName">Jméno souboru (plná cesta k souboru 
		/// bez názvu webu /).</param>
		/// <returns>Boolean</returns>
		public static bool IsFileExists(string fileName) 
		{
			string fileGallery = GetDefaultGalleryName();
			if (fileGallery == "") { return false; }

			int fileID = GetFileID(fileGallery, fileName);
			return fileID != 0;
		}


		/// <summary>
		/// Vrací odkaz na soubor ve výchozí galerii. Je to pouze odkaz 
		/// na soubor bez tagů, atributů...
		/// </summary>
		/// <param name="fileName">Cesta k souboru v systému - bez označení 
		/// domény na /.</param>
		/// <returns>Celý odkaz na soubor.</returns>
		public static string FileLink(Language lang, string fileName)
		{
			string fileGallery = GetDefaultGalleryName();
			if (fileGallery == "") { return ""; }
					
			int fileID = GetFileID(fileGallery, fileName);
			if (fileID == 0) { return ""; }

			return FileGet.LinkForUsers(fileID, false);
		}


		public static string GetDefaultGalleryName()
		{
			return SiteConfig.Current.GetNodeValue("/Vars//FileGallery/@name");
		}
	}
}
