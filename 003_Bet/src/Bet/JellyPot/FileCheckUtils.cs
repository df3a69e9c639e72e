/*
 * Checks or repairs the files referenced by File and FileColItem fields of the variables visited
 * by MultipleUtils.ActionOnAllVariables. FileChecker resolves a file ID for each language of each
 * such field and hands it to FileValidator. FileValidator loads the file record once, runs its
 * checks in a fixed order and stops at the first failure. In check mode that failure becomes an
 * ErrMsg added to errs. In repair mode a bad file name or a wrong path type is fixed by copying
 * the file and updating its database path, and each outcome is ANDed into repairResult.
 */
using System;
using System.IO;
using System.Xml;
using GalviRen;

namespace Bet.JellyPot {
	/// <summary>
	/// Kontroluje odkazy na fyzické soubory a případně je opravuje.
	/// </summary>
	public class FileCheckUtils {
		/// <summary>
		/// Runs a check-only pass; errs gets one ErrMsg for each field and language whose file
		/// failed validation, and stays empty when none failed.
		/// </summary>
		public static GalviRen.ErrCol CheckAll() {
			var fchecker = new FileChecker();
			fchecker.FileCheckAll(FileChecker.CheckMode.Check); 
			return fchecker.errs;
		}

		/// <summary>
		/// Opravuje soubory.
		/// </summary>
		/// <returns>Vraci True if all files is OK</returns>
		public static bool RepairAll() {
			// Returns false if any repair attempt failed, including files whose record cannot be
			// loaded; files that need no repair count as success.
			var fchecker = new FileChecker();
			fchecker.FileCheckAll(FileChecker.CheckMode.Repair);
			return fchecker.repairResult;
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		protected static string ErrFileId(int fileID) {
			// Error details show the file ID encoded by VarIdUtils.CodeInt rather than as the raw
			// integer.
			return VarIdUtils.CodeInt(fileID);
		}

		//=============================================================================================================
		//=============================================================================================================
		/// <summary>
		/// Provádí "high level" operace na jednom souboru. Konkrétně 
		///  - kontroluje výskyt souboru v DB
		///  - kontroluje výskyt na disku. 
		///  - Kontroluje jeho přípustnou cestu na disku (zabezpečená / obyčejná cesta).
		/// </summary>
		protected class FileValidator {
			/// <summary>
			/// Only one value is kept per file because FindErr stops at the first failing check, so
			/// a file with both a wrong path type and a bad name reports only IncorectPathType.
			/// </summary>
			enum FileErrType { 
				OK, // All pass
				DoesntExistInDb, // no record of the file in db
				DoesntExistSecurePath, // For cases where secure path is not define in RuntimeConfig.
				IncorectPathType, // For secure ON-OFF switches.
				InvalidFilename, // File name contains unsuitable characters.
				DoesntExistOnDisc, // For missing file on disc.
			}

			private int fileID;
			private string errFileId {get { return FileCheckUtils.ErrFileId(fileID); }}
			/// <summary>
			/// Could be null, if file doesn't exist in db.
			/// </summary>
			private FileInfo fileInfo;

			string _fErrName;
			FileErrType _errType;
			CmsFieldTypes.FileType fType;

			protected FileValidator(int fileID, CmsFieldTypes.FileType file, string fErrName) {
				this.fileID = fileID;
				this._fErrName = fErrName;
				this.fType = file;

				// The record is loaded once here, and every later check and repair reads this
				// object; each of them returns early on null and leaves that case to ExistInDb.
				fileInfo = FileInfo.Get(fileID); // null if wasn't found
			}

			public static
			ErrMsg Validate(int fileID, CmsFieldTypes.FileType f, string fErrName) {
				FileValidator validator = new FileValidator(fileID, f, fErrName);
				validator.FindErr();
				var result = validator.GetErrMsg(); // returns null when OK
				return result;
			}

			public static 
			bool Repair(int fileID, CmsFieldTypes.FileType f) {
				// No field name is passed because repair builds no error messages.
				FileValidator validator = new FileValidator(fileID, f, null);
				validator.FindErr();
				bool okResult = true;
				// An OK file skips Repair entirely and counts as success.
				if (validator._errType != FileErrType.OK) {
                    okResult = validator.Repair();
				}
				return okResult;
			}

			/// <summary>
			/// Order matters: the path checks run before ExistOnDisc, so a file on an undefined
			/// secure path or the wrong path type is reported as such even when it is also missing
			/// from disk. The name check runs only for files that are present on disk.
			/// </summary>
			void FindErr() {
				if (!ExistInDb()) {
					_errType = FileErrType.DoesntExistInDb;
					return;
				}
				if (!IsSecurePathExists()) {
					_errType = FileErrType.DoesntExistSecurePath;
					return;
				}
				if (!IsCorrectPathType()) {
					_errType = FileErrType.IncorectPathType;
					return;
				}
				if (!ExistOnDisc()) {
					_errType = FileErrType.DoesntExistOnDisc;
					return;
				}
				if (!IsCorrectFileName()) {
					_errType = FileErrType.InvalidFilename;
					return;
				}
				_errType = FileErrType.OK;
			}

			/// <summary>
			/// Only InvalidFilename and IncorectPathType have a fix; DoesntExistInDb,
			/// DoesntExistSecurePath and DoesntExistOnDisc return false and so make the overall
			/// repair result false.
			/// </summary>
			bool Repair() {
				bool result = false;
				switch (_errType) {
					case FileErrType.InvalidFilename: result = Rename(); break;
					case FileErrType.IncorectPathType: result = CopyFileOnRightPathType(); break;
					case FileErrType.OK: result = true; break;
					default: break; // other types can't be repaired
				}
				return result;
			}

			/// <summary>
			/// Returns null for OK, which Validate passes through so the caller adds nothing to
			/// errs.
			/// </summary>
			ErrMsg GetErrMsg() {
				switch (_errType) {
					case FileErrType.DoesntExistInDb: return DontExistInDbErrMsg();
					case FileErrType.DoesntExistSecurePath: return DoesntExistSecurePathErrMsg();
					case FileErrType.DoesntExistOnDisc: return DontExistOnDiscErrMsg();
					case FileErrType.IncorectPathType: return IncorectPathTypeErrMsg();
					case FileErrType.InvalidFilename: return InvalidFileNameErrMsg();
					default: return null;
				}
			}
			
			// funkce pro zjistovani znalosti souboru v DB
			
			bool ExistInDb() { return fileInfo != null; }

			/// <summary>
			/// A file that is not on a secure path always passes; otherwise its named secure path
			/// must appear as a SecurePath element in the runtime configuration.
			/// </summary>
			bool IsSecurePathExists() {
				if (fileInfo == null) { return true; } // ExistInDb() vypise chybu
				if (fileInfo.isOnSecurePath) {
					XmlNode secPathXml = RuntimeConfig.Current.GetNode("//SecurePaths/SecurePath[@name=\"{0}\"]", fileInfo.pathInfo.securePathName);
					return secPathXml != null;
				}
				else {
					return true;
				}
			}
			bool IsCorrectPathType() {
				if (fileInfo == null) { return true; } // ExistInDb() vypise chybu
				// Passes when the stored file's secure flag matches the one the field type
				// requires. For example, a file saved on a plain path for a field marked secure
				// fails.
				return fileInfo.isOnSecurePath == fType.isOnSecurePath;
			}

			bool ExistOnDisc() {
				if (fileInfo == null) { return true; } // ExistInDb() vypise chybu
				bool exists = System.IO.File.Exists(fileInfo.fullLocalName);
				return exists;
			}

			/// <summary>
			/// A name is valid only if SouborNazevAscii leaves it unchanged; any character the
			/// conversion alters marks the file for renaming.
			/// </summary>
			bool IsCorrectFileName() {
				if (fileInfo == null) { return true; } // ExistInDb() vypise chybu
				string originalFileName = fileInfo.nameOnServer;
				string plainName = GalviRen.FileUtils.SouborNazevAscii(originalFileName); // Converts to name compatible with windows filesystem
				return originalFileName == plainName;
			}

			// funkce pro opravu

			bool Rename() {
				if (fileInfo == null) { return false; }

				string plainName = GalviRen.FileUtils.SouborNazevAscii(fileInfo.nameOnServer); // Converts to name compatible with windows filesystem
				// The target keeps the file's location but uses the converted name made unique, so
				// the copy does not overwrite an existing file.
				PathInfo newPath = fileInfo.pathInfo.CopyForUniqueFileName(plainName);
			
				bool success = false;
				// The original file is copied, not moved, and stays in place while the database
				// record is pointed at the new path. This needs the source on disk and, for a
				// secure path, its directory present.
				if (System.IO.File.Exists(fileInfo.fullLocalName) && SecurePathIsExistsOnDisk(newPath.securePathName)) {
					System.IO.Directory.CreateDirectory(newPath.fullDirLocalPath);
					System.IO.File.Copy(fileInfo.fullLocalName, newPath.fullLocalName);
					FileDbUtils.PathEdit(fileID, newPath);
					success = true;
				}
				return success;
			}

			bool CopyFileOnRightPathType() {
                bool result = false;
                if (fileInfo != null && System.IO.File.Exists(fileInfo.fullLocalName)) {
                    // The target location comes from the field type, not the file, so the file
                    // moves to the path type the field expects and keeps its server name.
                    PathInfo pathInfoFromFile = fType.pathInfo;
                    PathInfo fullPathInfo = pathInfoFromFile.CopyForUniqueFileName(fileInfo.nameOnServer);
                    if (SecurePathIsExistsOnDisk(fullPathInfo.securePathName)) {
                        System.IO.Directory.CreateDirectory(fullPathInfo.fullDirLocalPath);
                        System.IO.File.Copy(fileInfo.fullLocalName, fullPathInfo.fullLocalName);
                        FileDbUtils.PathEdit(fileID, fullPathInfo);
                        result = true;
                    }
				}
				return result;
			}

			bool SecurePathIsExistsOnDisk(string securePathName) {
				// A null name means a non-secure path, which needs no existing directory.
				if (securePathName == null) { return true; }
				SecurePathInfo securePathInfo = SecurePathInfo.Get(securePathName);
				bool exists = System.IO.Directory.Exists(securePathInfo.fullLocalPath);
				return exists;
			}

			// funkce pro reportovani chyb

			ErrMsg DontExistInDbErrMsg() {
				ErrMsg msg = new ErrMsg(ErrType.Unexpected);
				msg.msg = string.Format("Chybí jakýkoliv záznam o souboru. {0}", fType.fieldName);
				msg.details = string.Format("field: {0}, fileID: {1}", _fErrName, errFileId);
				return msg;
			}

			ErrMsg DoesntExistSecurePathErrMsg() {
				ErrMsg msg = new ErrMsg(ErrType.Unexpected);
				msg.msg = "Soubor je uložený na zabezpečené cestě, která v runtime.config není definovaná.";
				msg.details = string.Format("field: {0}, fileID: {1}, securePath: {2}", _fErrName, errFileId, fileInfo.pathInfo.securePathName);
				return msg;
			}

			ErrMsg DontExistOnDiscErrMsg() {
				ErrMsg msg = new ErrMsg(ErrType.Unexpected);
				msg.msg = string.Format("Soubor chybí na disku.");
				msg.details = string.Format("field: {0}, fileID: {1}", _fErrName, errFileId);
				return msg;
			}

			ErrMsg IncorectPathTypeErrMsg() {
				// Graded Expected when the file still exists on disk, since
				// CopyFileOnRightPathType can then copy it; otherwise Unexpected.
				ErrMsg msg = System.IO.File.Exists(fileInfo.fullLocalName) ? new ErrMsg(ErrType.Expected) : new ErrMsg(ErrType.Unexpected);
				msg.msg = "Soubor je uložený na chybném typu cesty.";
				msg.details = string.Format("field: {0}, fileID: {1}, file: {2}", _fErrName, errFileId, fileInfo.pathInfo.dbPath);
				return msg;
			}

			ErrMsg InvalidFileNameErrMsg() {
				ErrMsg msg = new ErrMsg(ErrType.Expected);
				msg.msg = "Název souboru obsahuje nevhodné znaky.";
				msg.details = string.Format("field: {0}, fileID: {1}, file: {2}", _fErrName, errFileId, fileInfo.nameOnServer);
				return msg;
			}
		} // konec tridy FileValidator

		//=============================================================================================================
		//=============================================================================================================
		
		/// <summary>
		/// Masitá třída pro hledání chyb a opravu chyb v souborech.
		/// </summary>
		public class FileChecker {
			public enum CheckMode { Check, Repair }
			/// <summary>
			/// The mode is stored before traversal because the HledejFiles callback receives only
			/// the variable and its type.
			/// </summary>
			protected CheckMode _mode;

			public GalviRen.ErrCol errs { get; protected set; }
			public bool repairResult {get; protected set;}

			public FileChecker() {
				errs = new GalviRen.ErrCol();
				// Starts true, so that ANDing each repair result leaves it true only if every
				// attempt succeeds; it also stays true when no file fields are found.
				repairResult = true; // by default
			}
			public void FileCheckAll(CheckMode mode) {
				_mode = mode;
				var act = new MultipleUtils.VariableAction(HledejFiles);
				MultipleUtils.ActionOnAllVariables(act);
			}
			protected void HledejFiles(Variable v, MultipleUtils.VariableType vType) {
				foreach (CmsFieldType fType in v.varType) {
					// Only File and FileColItem fields carry file IDs; all other field types are
					// skipped.
					if (fType.typeName != CmsFieldTypeName.File && fType.typeName != CmsFieldTypeName.FileColItem) { continue; }
					// Each language is handled separately because GetFileId resolves the file per
					// language.
					foreach (Language lang in LangUtils.GetLanguages(fType)) {
						IField f = v.GetField(fType.fieldName);
						string fErrName = PathUtils.JoinVF(v.name, fType.fieldName); 
						this.ProcessFiles(lang, f, fErrName);
					}
				}
			}

			protected void ProcessFiles(Language lang, IField f, string fieldErrName) {
				if (_mode == CheckMode.Check) {
					CheckFile(lang, f, fieldErrName);
				}
				if (_mode == CheckMode.Repair) {
					var success = Repair(lang, f);
					// &= keeps a single failure recorded while the remaining files are still
					// repaired.
					repairResult &= success;
				}
			}

			protected
			void CheckFile(Language lang, IField f, string fieldErrName) {
				int fileID = FileInfo.GetFileId(lang, f); // 0 for empty { }; -1 for error
				// Empty (0) and error (-1) IDs are skipped without adding any message.
				if (fileID <= 0) { return; }

				CmsFieldTypes.FileType fType = (CmsFieldTypes.FileType)f.Type;

				FileInfo fInfo = FileInfo.Get(lang, f);

				ErrMsg errMsg = FileValidator.Validate(fileID, fType, fieldErrName);
				if (errMsg != null) {
					errs.Add(errMsg);
				}
			}

			protected
			bool Repair(Language lang, IField f) {
				int fileID = FileInfo.GetFileId(lang, f); // 0 for empty { }; -1 for error
				// Empty or error IDs count as success, so they do not fail the repair run.
				if (fileID <= 0) { return true; }

				FileInfo fInfo = FileInfo.Get(lang, f);
				// A missing record returns false here, before FileValidator would classify it as
				// DoesntExistInDb.
				if (fInfo == null) { return false; }
				
				CmsFieldTypes.FileType fType = (CmsFieldTypes.FileType)f.Type;
				
				bool result = FileValidator.Repair(fileID, fType);
				return result;
			}
		} // konec tridy FileChecker
	} // konec tridy FileCheckUtils
} // konec jmenneho prostoru
