using System;
using System.IO;
using System.Threading;
using System.Xml;
using System.Text;

using Bet.AppBase;
using GalviRen;

namespace Bet.JellyPot {
	/// <summary>
	/// Pomocné funkce pro práci s datovými soubory.
	/// </summary>
	/// Zámek:DbXUtils.lockB_fillCache. Chrání naplnění cache datovým souborem ve funkci GetXmlFile.
	/// Zámek:DbXUtils.lockC_readWriteToDisk. Chrání čtení a zápis datového souboru na disk.
	/// Zámek:DbXUtils.lockA_timer. Bezpečný přístup k timeru používanému v SaveXmlFile.
	internal static
	class DbXUtils {
		/// <summary>
		/// Lock order: lockC_readWriteToDisk is only ever taken innermost, under lockB or lockA,
		/// and never the other way round.
		/// </summary>
		private static object lockA_timer = new object();
		private static object lockB_fillCache = new object();
		private static object lockC_readWriteToDisk = new object();

		internal enum DataFile {
			Vars,
			Users,
		}

		/// <summary>
		/// Automatická inicializace IADataFileInfo.
		/// </summary>
		private static Lazy<IADataFileInfo> lazyVars = new Lazy<IADataFileInfo>(() => new VarsFileInfo());

		/// <summary>
		/// Automatická inicializace IADataFileInfo.
		/// </summary>
		private static Lazy<IADataFileInfo> lazyUsers = new Lazy<IADataFileInfo>(() => new UsersFileInfo());

		/// <summary>
		/// Lazy gives one instance per data file. It must be shared because the timer, pending
		/// document and last-save time live on it. Any other enum value throws.
		/// </summary>
		static IADataFileInfo GetDataFileInfo(DataFile which) {
			if (which == DataFile.Vars) {
				return lazyVars.Value;
			}
			else if (which == DataFile.Users) {
				return lazyUsers.Value;
			}
			throw new GalviRen.WrongImplementationException();
		}

		/// <summary>
		/// Najde datový soubor v cache a pokud ho nenajde, načte ho z disku.
		/// Pokud jej nenajde ani na disku, vytvoří nový.
		/// Funkce je thread-safe.
		/// </summary>
		/// <param name="which">Hledaný datový soubor</param>
		/// <returns>Soubor jako XmlDocument</returns>
		public static XmlDocument GetXmlFile(DataFile which) {
			IADataFileInfo fInfo = GetDataFileInfo(which);
			
			XmlDocument xDoc = (XmlDocument)CacheManager.Get(fInfo.cacheKey); // rychly prubeh az na cteni s disku
			if (xDoc != null) {
				return xDoc;
			}
			// Second lookup inside the lock, because another thread may have filled the cache
			// while this one waited.
			lock (DbXUtils.lockB_fillCache) { // pomalejsi koncovy prubeh
				xDoc = (XmlDocument)CacheManager.Get(fInfo.cacheKey); // rychly prubeh
				if (xDoc != null) {
					return xDoc;
				}

				// A document waiting for the delayed save is newer than the file on disk.
				xDoc = fInfo.currentxDoc; // pokud o souboru vis, dej mu prednost pred souborem na disku
				if (xDoc == null) {
					string filePath = string.Format("{0}/{1}{2}", Glob.LocalDataPath, fInfo.fileName, fInfo.fileExt);

					lock (DbXUtils.lockC_readWriteToDisk) { // pomalejsi prubeh ctenim z disku
						if (File.Exists(filePath)) {
							xDoc = new XmlDocument();
							xDoc.Load(filePath);
						}
					}
					if (xDoc != null) {
						// Only a document read from disk is checked. A wrong root, type, or a
						// version other than 7.0 throws, and nothing is cached.
						fInfo.CheckDataFile(xDoc);
					}
				}
				if (xDoc == null) {
					// A new document exists only in cache until SaveXmlFile writes it.
					xDoc = fInfo.CreateNew();
				}
				// The entry expires 2 s after filling (cacheInterval), after which the next call
				// reloads it.
				CacheManager.Save(fInfo.cacheKey, xDoc, DateTime.Now + fInfo.cacheInterval);
			}
			return xDoc;
		}

		/// <summary>
		/// Uloží datový soubor na disk.
		/// Funkce je thread-safe. Nastaví timer pro uložení XMLDoc souboru na disk. Uložení proběhne nejdříve po uplynutí intervalu od posledního uložení.
		/// </summary>
		/// <param name="which">Ukládaný datový soubor</param>
		/// <param name="xDoc">Xml Document (soubor)</param>

		public static void SaveXmlFile(DataFile which, XmlDocument xDoc) {
			IADataFileInfo fInfo = GetDataFileInfo(which);

			lock (DbXUtils.lockA_timer) {
				// While a timer is pending, further calls change nothing. The save writes the
				// document given by the call that started the timer.
				if (fInfo.timer == null) {
					var dueTime = fInfo.lastTimeSaved + fInfo.saveInterval - DateTime.Now;
					// Timer rejects negative due times. For example, saved at 10:00:00 with a 2 s
					// interval and called at 10:00:01.5 gives 0.5 s; called at 10:00:03 gives -1
					// s, so it fires at once.
					if (dueTime < TimeSpan.Zero) { dueTime = TimeSpan.Zero; }
					fInfo.timer = new Timer(SaveFromTimer, fInfo, dueTime, TimeSpan.FromMilliseconds(-1)); // Fires one time after given time.
					fInfo.currentxDoc = xDoc;
				}
			}
		}
		static void SaveFromTimer(object o) {
			// Callback MUSI obsahovat try-catch, jinak tise (a nekdy i hlasne) spadne az AppDomain a tudiz i aplikace.
			try {
				IADataFileInfo fInfo = (IADataFileInfo)o;

				lock (DbXUtils.lockA_timer) // chraneno zamkem, protoze pri timer==null hodlam new vytvaret.
				{
					// Cleared under lockA before writing, so a SaveXmlFile call during the write
					// waits and then starts a fresh timer.
					if (fInfo.timer != null) fInfo.timer.Dispose();
					fInfo.timer = null; // aby se mohl novy timer napolnit
					SaveInternal(fInfo, fInfo.currentxDoc);
					fInfo.lastTimeSaved = DateTime.Now;
					fInfo.currentxDoc = null;
				}
			}
			catch (Exception exc) {
				ErrorStruct eStruct = new ErrorStruct(ErrType.Unexpected, "DbXUtils.SaveFromTimer", null, exc);
				ErrorUtils.EvidujChybu(eStruct);

				// On failure the pending document is dropped and lastTimeSaved is kept, so the
				// next SaveXmlFile schedules from the last successful save.
				IADataFileInfo fInfo = (IADataFileInfo)o;

				if (fInfo.timer != null) fInfo.timer.Dispose();
				fInfo.timer = null; // aby se mohl novy timer napolnit
				fInfo.currentxDoc = null;
			}
		}


		static void SaveInternal(IADataFileInfo fInfo, XmlDocument xDoc) {
			XmlWriterSettings writerSettings = new XmlWriterSettings();
			writerSettings.Encoding = System.Text.Encoding.GetEncoding("utf-8");
			writerSettings.Indent = true;
			writerSettings.IndentChars = "  ";

			string filePath = string.Format("{0}/{1}{2}", Glob.LocalDataPath, fInfo.fileName, fInfo.fileExt);
			lock (DbXUtils.lockC_readWriteToDisk) {
				using (XmlWriter writer = XmlWriter.Create(filePath, writerSettings)) {
					xDoc.Save(writer);
					writer.Close();
				}
			}
		}

		/// <summary>
		/// Ensures that required files include Variables are prepared on server.
		/// </summary>
		internal static void EnsureDataDirectory() {
			// Writes the vars document immediately, bypassing the delayed save. CreateDirectory
			// does nothing if the folder exists.
			Directory.CreateDirectory(Glob.LocalDataPath);
			XmlDocument xDoc = Bet.JellyPot.VarDbUtils.GetVarXDoc();
			var fInfo = GetDataFileInfo(DataFile.Vars);
			SaveInternal(fInfo, xDoc);
		}

	}

	/// <summary>
	/// Popis datového souboru s uživateli.
	/// </summary>
	internal class UsersFileInfo : IADataFileInfo {
		public override string cacheKey { get { return Ca.XmlUsersFile; } }
		public override string fileName { get { return "xmlUsers"; } }

		public override XmlDocument CreateNew() {
			XmlDocument xDoc = new XmlDocument();
			xDoc.AppendChild(xDoc.CreateXmlDeclaration("1.0", "utf-8", ""));

			XmlElement root = xDoc.CreateElement("JellyPotData");
			root.SetAttribute("type", "Users");
			root.SetAttribute("version", "7.0");
			xDoc.AppendChild(root);

			XmlElement users = xDoc.CreateElement("Users");
			users.SetAttribute("lastID", "0");
			xDoc.DocumentElement.AppendChild(users);

			XmlElement anonymous = xDoc.CreateElement("AnonymousAdmin");
			users.AppendChild(anonymous);
			return xDoc;
		}

		public override void CheckDataFile(XmlDocument xDoc) {
			XmlElement root = xDoc.DocumentElement;
			if (root == null
				|| root.Name != "JellyPotData"
				|| root.GetAttribute("type") != "Users"
				|| root.GetAttribute("version") != "7.0") {
				throw new CmsDataException("Datový soubor není v očekávaném formátu. Ex 32.");
			}
		}
	}

	/// <summary>
	/// Popis datového souboru s proměnnými.
	/// </summary>
	internal class VarsFileInfo : IADataFileInfo {
		public override string cacheKey { get { return Ca.XmlVarsFile; } }
		public override string fileName { get { return "xmlVars"; } }

		public override XmlDocument CreateNew() {
			XmlDocument xDoc = new XmlDocument();
			xDoc.AppendChild(xDoc.CreateXmlDeclaration("1.0", "utf-8", ""));

			XmlElement root = xDoc.CreateElement("JellyPotData");
			root.SetAttribute("type", "Variables");
			root.SetAttribute("version", "7.0");
			xDoc.AppendChild(root);

			XmlElement vars = xDoc.CreateElement("Variables");
			xDoc.DocumentElement.AppendChild(vars);
			return xDoc;
		}

		public override void CheckDataFile(XmlDocument xDoc) {
			XmlElement root = xDoc.DocumentElement;
			if (root == null
				|| root.Name != "JellyPotData"
				|| root.GetAttribute("type") != "Variables"
				|| root.GetAttribute("version") != "7.0") {
				throw new CmsDataException("Datový soubor není v očekávaném formátu. Ex 43.");
			}
		}
	}

	/// <summary>
	/// Společný popis datového souboru (název, cache, ukládání).
	/// </summary>
	internal abstract class IADataFileInfo {
		public abstract string cacheKey { get; }
		public abstract string fileName { get; }
		public abstract XmlDocument CreateNew();
		public abstract void CheckDataFile(XmlDocument xDoc);

		/// <summary>
		/// Files are named fileName plus .data.config inside Glob.LocalDataPath, for example
		/// xmlVars.data.config.
		/// </summary>
		public string fileExt { get { return ".data.config"; } }
		public TimeSpan saveInterval { get { return TimeSpan.FromSeconds(2); } }
		public TimeSpan cacheInterval { get { return TimeSpan.FromSeconds(2); } }

		public Timer timer { get; set; }
		public XmlDocument currentxDoc { get; set; }
		public DateTime lastTimeSaved { get; set; }
	}
}
