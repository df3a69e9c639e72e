namespace Bet.JellyPot {
	/// <summary>
	/// Funkce pro spravu jednotlivich souboru na serveru.
	/// </summary>
	public static class FileDiscUtils {
		/// <summary>
		/// Ulozi novy subor do DB na spravne miesto a da ho na disk na spravne miesto.
		/// </summary>
		/// <param name="typePath">cesta k type s "/"</param>
		/// <param name="fieldName"></param>
		/// <param name="fullFileName"></param>
		/// <param name="alt"></param>
		/// <returns></returns>
		public static int SaveFile(string typePath, string fieldName, string fullFileName, string alt) {
			Admin.FileFieldRights fileRights = new Admin.FileFieldRights(typePath, fieldName);

			// Rights are checked before anything touches the disk or the DB.
			if (!fileRights.canEdit)
				throw new CmsException("Nedostatečná práva pro uložení souboru.");

			string originlName = System.IO.Path.GetFileName(fullFileName);
			string originlExt = System.IO.Path.GetExtension(fullFileName);

			int fileID = SaveFile(fileRights, fullFileName, originlName, alt);

			return fileID;
		}

		internal static int SaveFile(Admin.FileFieldRights fileRights, string filePath, string originalName, string alt) {
			PathInfo pathInfo = fileRights.GetPathInfo();

			// A null alt becomes empty. Without the alt right, any supplied text is dropped.
			alt = alt ?? "";
			if (!fileRights.canEditAlt) alt = "";

			string newName = originalName;
			// The DB still receives originalName even when the stored file name was converted to
			// ASCII.
			if (PathInfo.restrictNameToAscii) { 
				newName = GalviRen.FileUtils.SouborNazevAscii(newName);
			}
			var pathFileInfo = pathInfo.CopyForUniqueFileName(newName);

			System.IO.Directory.CreateDirectory(pathFileInfo.fullDirLocalPath);
			// The copy runs before the DB insert, so a failed copy (File.Copy throws on an
			// existing target) leaves no record.
			System.IO.File.Copy(filePath, pathFileInfo.fullLocalName);
			int fileID = FileDbUtils.Add(0, fileRights.fieldNameForDb, pathFileInfo, originalName, alt);

			return fileID;
		}
	} // konec tridy FileDiscUtils
} // konec jmenneho prostoru
