/*
 * Describes one file stored by the CMS. It is built from an XML file element taken from
 * FileCacheItem, and PathInfo resolves where the file is stored. The static Get overloads find the
 * element by numeric id, by encoded sid, or through a File field's value; only the sid overload
 * also requires the owning Variable to exist. Instance members give names, paths and links, read
 * size and date lazily from disk, and fill pattern placeholders. The export coders write the
 * element back as XML in a 21 or 22 attribute layout.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;

using Bet.AppBase;
using GalviRen;

using Bet.JellyPot.CmsFieldTypes;
using Bet.JellyPot.Admin;
using Bet.JellyPot.UI;

namespace Bet.JellyPot {

	// Informace o jednom souboru definovaném pro pouziti uvnitř cms.
	public class FileInfo {

		public int fileID { get; protected set; }

		public string fileSid {
			get { return VarIdUtils.CodeInt(fileID); }
		}

		/// <summary>
		/// -1 and Glob.NullDate mean "not yet read from disk"; the constructor sets these values.
		/// </summary>
		protected long _fileSize;
		protected DateTime _fileDate;

		internal string fieldName { get; private set; }

		public int varID { get; protected set; }
		public int userID { get; protected set; }

		public PathInfo pathInfo { get; protected set; }

		// Soubor je na zabezpecene ceste.
		public bool isOnSecurePath {
			get { return pathInfo.isOnSecurePath; }
		}

		// Soubor je na defaultni zabezpecene ceste.
		public bool isOnDefaultSecurePath {
			get { return isOnSecurePath && pathInfo.securePathInfo.isDefault; }
		}

		// Soubor je na true zabezpecene ceste.
		public bool isOnTrueSecurePath {
			get { return pathInfo.isOnTrueSecurePath; }
		}

		// Produkcni absolutni cesta k souboru.
		public string fullName {
			get { return pathInfo.fullName; }
		}

		[Obsolete("Use fullName instead.")]
		public string rootPath {
			get { return fullName; }
		}

		// Lokalni absolutni cesta k souboru.
		public string fullLocalName {
			get { return pathInfo.fullLocalName; }
		}

		[Obsolete("Use fullLocalName instead.")]
		public string fullLocalPath {
			get { return fullLocalName; }
		}

		// Jmeno souboru na serveru.
		public string nameOnServer {
			get { return pathInfo.fileName; }
		}


		// Vrací odkaz na soubor.
		// Pokud je soubor na nevýchozí zabezpečené cestě, vrací odkaz přes stránku pro stažení.
		public string GetFileLink(bool directOpen)
		{
			string link;
			// Files that are not on a true secure path, or that are on the default secure path,
			// get the user link. Only non-default true secure paths go through their own download
			// page.
			if (!isOnTrueSecurePath || isOnDefaultSecurePath) {
				link = FileGet.LinkForUsers(fileID, directOpen);
			} else {
				string downloadPageUrl = pathInfo.securePathInfo.downloadPage;
				link = SecureFileDownload.GetFileLink(downloadPageUrl, fileID, directOpen);
			}
			
			return link;
		}

		// Vrací fyzický název souboru z databáze. V závislosti na konfigurační volbě s diakritikou nebo bez.
		// Může obsahovat nepovolené znaky (pokud nejsou sanitizovány, viz Glob.UpSanitizeNames).
		public string originalName {
			get {
				// With Glob.UpSanitizeNames on, the name passes through SouborNazevAscii;
				// otherwise the database value is returned unchanged.
				string o = Glob.UpSanitizeNames ?
					FileUtils.SouborNazevAscii(dbOriginalName) : dbOriginalName;

				return o;
			}
		}

		// Je true, jestliže se sanitizovaný název liší od názvu v databázi.
		internal bool isOriginalNameSanitized {
			// The comparison ignores case, so a change in letter case alone does not count as
			// sanitised.
			get { return !dbOriginalName.Compare(originalName, Case.Insenzitive); }
		}

		protected string dbOriginalName { get; set; }

		// Koncovka bez tecky, napr: "png"
		public string ext {
			get {
				// For example, "Report.PDF" gives ".pdf" and then "pdf"; a name with no extension
				// gives an empty string.
				string e = Path.GetExtension(dbOriginalName).ToLower();
				if (e.Length > 1) e = e.Substring_ext(1);
				return e;
			}
		}

		public long fileSize {
			get {
				// The size is read only while unknown and the file exists; a missing file keeps
				// returning -1 and is checked again on each call.
				if (_fileSize == -1 && File.Exists(fullLocalName)) {
					System.IO.FileInfo f = new System.IO.FileInfo(fullLocalName);
					_fileSize = f.Length;
				}
				return _fileSize;
			}
		}

		public DateTime fileDate {
			get {
				// The date is read lazily in the same way; it stays Glob.NullDate while the file
				// is missing.
				if (_fileDate == Glob.NullDate && File.Exists(fullLocalName)) {
					System.IO.FileInfo f = new System.IO.FileInfo(fullLocalName);
					_fileDate = f.LastWriteTime;
				}
				return _fileDate;
			}
		}

		public string fileSizeAsText {
			get { return FileUtils.FileSizeAsText(fileSize); }
		}

		public string alt { get; protected set; }
		public string altOrName {
			// An alt made only of whitespace falls back to originalName.
			get { return (alt.Trim() == "") ? originalName : alt; }
		}

		protected FileInfo(XmlElement el, bool flyData)
		{
			fileID = VarIdUtils.DecodeInt(XmlUtils.Attribute(el, "id"));
			// varID stays -1 unless a Variable ancestor is found.
			varID = -1;

			// FlyData
			if (flyData) {
				// Fly data carry fieldName and userID as attributes of the element itself, and no
				// ancestor is searched.
				fieldName = XmlUtils.Attribute(el, "fieldName");
				userID = XmlUtils.Attribute(el, "userID").ToInt();
			}
			// Ex21Data
			else {
				// Walks up the parents: the nearest Field gives fieldName, and the first Variable
				// gives varID and ends the walk.
				for (var e = el; e != null; ) {
					e = (XmlElement)e.ParentNode;
					if (fieldName == null && e != null && e.Name.Equals("Field")) {
						fieldName = XmlUtils.Attribute(e, "name");
					}
					if (e != null && e.Name.Equals("Variable")) {
						varID = VarIdUtils.DecodeInt(XmlUtils.Attribute(e, "id"));
						break;
					}
				}
			}

			string securePath = XmlUtils.Attribute(el, "securePath");
			string path = XmlUtils.Attribute(el, "path");

			pathInfo = PathInfo.GetForFile(securePath, path);

			// originalName is used when present; otherwise the name is read from clientName.
			string s = el.HasAttribute("originalName") ? "originalName" : "clientName";
			dbOriginalName = XmlUtils.Attribute(el, s);
			alt = XmlUtils.Attribute(el, "alt");

			_fileSize = -1;
			_fileDate = Glob.NullDate;
		}

		internal static FileInfo Get(int fileID)
		{
			return GetInternal(fileID);
		}

		public static FileInfo Get(string fileSid)
		{
			int fileID = VarIdUtils.DecodeInt(fileSid);
			FileInfo fi = GetInternal(fileID);
			if (fi != null) {
				// Unlike Get(int), this returns null when Variable.GetById finds no variable for
				// the file's varID.
				Variable v = Variable.GetById(fi.varID, NotFoundMode.ReturnNull);
				if (v == null) fi = null;
			}
			return fi;
		}

		protected static FileInfo GetInternal(int fileID)
		{
			FileCacheItem f = FileCacheItem.Get(fileID);
			if (f == null) return null;
			XmlElement el = f.fileElement;
			bool fd = f.flyData;
			return new FileInfo(el, fd);
		}

		public static FileInfo Get(Language lang, IField f)
		{
			int fid = GetFileId(lang, f);
			return GetInternal(fid);
		}

		internal static int GetFileId(Language lang, IField f)
		{
			// Fields that are not of FileType throw; the field's value for the language is
			// converted to the id.
			if (!(f.Type is FileType)) throw new CmsArgumentException("Predane pole musi byt typu File.");
			int id = Conv.ToInt(f.Value(lang));
			return id;
		}

		// Doplní dodaný vzor o atributy.
		public string FillPattern(string pattern)
		{
			if (pattern == null || pattern == "") return pattern;

			string s = pattern;

			// Placeholders are replaced literally, and {clientName} is another name for
			// originalName. For example, "{originalName}.{ext}" for report.pdf gives
			// "report.pdf.pdf".
			s = s.Replace("{originalName}", originalName);
			s = s.Replace("{clientName}", originalName);
			s = s.Replace("{originalName}", originalName);
			s = s.Replace("{ext}", ext);
			s = s.Replace("{alt}", alt);
			s = s.Replace("{altOrName}", altOrName);
			s = s.Replace("{size}", fileSizeAsText);
			s = s.Replace("{sizeAsNum}", fileSize.ToString());

			return s;
		}

		internal static void FileExportCoder21(XmlTextWriter w, CmsFieldType fType, string value)
		{
			FileExportCoder2x(w, fType, value, false);
		}

		internal static void FileExportCoder22(XmlTextWriter w, CmsFieldType fType, string value)
		{
			FileExportCoder2x(w, fType, value, true);
		}

		internal static void FileExportCoder2x(XmlTextWriter w, CmsFieldType fType, string value, bool ver22)
		{
			// A value that does not parse gives -1; when no file is found, nothing is written.
			int fileID = value.ToInt(-1);
			FileInfo f = Get(fileID);
			if (f == null) return;

			w.WriteStartElement("File");
			if (f.dbOriginalName != "") {
				// Layout 22 writes originalName and securePath, layout 21 writes clientName and
				// namedPath; the other attributes are the same.
				string attrName = ver22 ? "originalName" : "clientName";
				w.WriteAttributeString(attrName, f.dbOriginalName);
			}
			if (f.alt != "") {
				w.WriteAttributeString("alt", f.alt);
			}
			w.WriteAttributeString("id", VarIdUtils.CodeInt(f.fileID));
			if (f.isOnSecurePath) {
				string attrName = ver22 ? "securePath" : "namedPath";
				w.WriteAttributeString(attrName, f.pathInfo.securePathName);
			}
			w.WriteAttributeString("path", f.pathInfo.exi21path);
			// Reading fileSize may hit the disk here; -1 is written when the file is missing.
			w.WriteAttributeString("fileSize", f.fileSize.ToString());
			w.WriteEndElement();
		}

	}

}
