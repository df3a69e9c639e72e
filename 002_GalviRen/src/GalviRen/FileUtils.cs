using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace GalviRen {
	public static class FileUtils {
		public static string FileSizeAsText(FileInfo s) { return FileSizeAsText(s.Length, 0); }
		public static string FileSizeAsText(FileInfo s, long minSize) { return FileSizeAsText(s.Length, minSize); }
		[HasTest("TFileSize")]
		public static string FileSizeAsText(long s) { return FileSizeAsText(s, 0); }
		public static string FileSizeAsText(long s, long minSize) {
			string ret = "";
			s = Math.Max(s, minSize);
			if (s < 1000) {
				ret = string.Format("{0:##0} B", s);
			} else if (s < 999 * 1024) {
				ret = string.Format("{0:##0} kB", Math.Max(s / 1024.0, 1));
			} else {
				ret = string.Format("{0:##0.0} MB", s / 1024.0 / 1024.0);
			}
			return ret;
		}
		public static string FileSizeAsText(string filePath) { return FileSizeAsText(filePath, 0); }
		public static string FileSizeAsText(string filePath, long minSize) { return FileSizeAsText(FileSize(filePath), minSize); }
		static Regex reFileSize = new Regex(@"^(?<size>\d+)\s*(?<unit>(B|kB|MB|GB){0,1})$", RegexOptions.Compiled);
		static Regex reFileNumber = new Regex(@"_(?<n>\d{6})$", RegexOptions.Compiled);
		[HasTest("TParseFileSize")]
		public static long ParseFileSize(string s) {
			if (s.IsNullEmptyOrWhite()) throw new ArgumentException("s");
			if (s == "*") return 0;
			Match m = reFileSize.Match(s);
			if (!m.Success) throw new ArgumentException("s");
			long val = m.Groups["size"].Value.ToLong();
			string unit = m.Groups["unit"].Value;
			if (val == 0 && unit == "") return 0; // "0"
			if (unit == "") throw new ArgumentException("s");
			long mul;
			if (unit == "B") mul = 1;
			else if (unit == "kB") mul = 1024;
			else if (unit == "MB") mul = 1024 * 1024;
			else if (unit == "GB") mul = 1024 * 1024 * 1024;
			else throw new WrongImplementationException("Ex 39");
			return val * mul;
		}
		#region class FileTypeList
		/// <summary>
		/// Skupina povolenych souboru pro akci. Je mozno zadat 
		/// </summary>
		public class FileTypeList {
			private HashSet<string> _exts;
			private FileTypeList(string[] fileTypes) { if (fileTypes != null) _exts = new HashSet<string>(fileTypes, StringComparer.OrdinalIgnoreCase); }
			public static FileTypeList Parse(string fileTypes) {
				return (fileTypes == null || fileTypes == "*")
					? new FileTypeList(null)
					: new FileTypeList(fileTypes.SplitAndTrim(","));
			}
			[HasTest("TFileTypeList")]
			public bool IsFileMatches(string fileName) {
				if (_exts != null) {
					string ext = Path.GetExtension(fileName);
					return _exts.Contains(ext);
				} else
					return true;
			}
		}
		#endregion
		public static FileTypeList ParseFileTypes(string fileTypes) { return FileTypeList.Parse(fileTypes); }

		#region class FileEncoding
		// ------------------------ FILE ENCODING DETECTION ----------------------------------
		public enum FileEncoding {
			Utf8_bom //Utf8 řízený znakem os
			, Utf8 // obyčejné utf8
			, Windows_1250
			, Ascii
		}
		
		public static FileEncoding DetectEncoding(string path) {
			FileEncoding ret = FileEncoding.Ascii;
			byte[] bom = new byte[3];
			if (File.Exists(path)) {
				using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
					stream.Read(bom, 0, 3);
					stream.Close();
				}
				// file encoding (utf8 normal and utf8 word)
				if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf) ret = FileEncoding.Utf8_bom;
				else {
					string[] czUpperDiak = "á č ď é ě í ň ó ř š ť ú ů ý ž Á Č Ď É Ě Í Ň Ó Ř Š Ť Ú Ý Ž".Split(' ');
					string win1250 = GetFileContent(path, System.Text.Encoding.GetEncoding("windows-1250"));
					string utf8 = GetFileContent(path, System.Text.Encoding.UTF8);
					if (win1250 == utf8)
						ret = FileEncoding.Ascii;
					else {
						win1250 = win1250.ToLower();
						utf8 = utf8.ToLower();
						foreach (string diak in czUpperDiak) if (win1250.Contains(diak)) { ret = FileEncoding.Windows_1250; break; }
						foreach (string diak in czUpperDiak) if (utf8.Contains(diak)) { ret = FileEncoding.Utf8; break; }
					}
				}
			} else throw new FileNotFoundException(string.Format("File {0} was not found", path));
			return ret;
		}

		public static string GetFileContent(string path) {
			string content = null;
			using (StreamReader sr = new StreamReader(path)) {
				content = sr.ReadToEnd();
			}
			return content;
		}
		public static string GetFileContentWin(string path) {
			string content = null;
			using (StreamReader sr = new StreamReader(path, System.Text.Encoding.GetEncoding("windows-1250"))) {
				content = sr.ReadToEnd();
			}
			return content;
		}

		public static string GetFileContent(string path, System.Text.Encoding enc) {
			string content = null;
			using (StreamReader sr = new StreamReader(path, enc)) {
				content = sr.ReadToEnd();
			}
			return content;
		}



		/// <summary>
		/// Pouze pro ucely testu a ladeni - jinak je to potreba napsat samostatne, tohle je malo univerzalni
		/// </summary>
		/// <param name="path"></param>
		/// <param name="content"></param>
		[Obsolete("Pouze pro ucely testu a ladeni - jinak je to potreba napsat samostatne, tohle je malo univerzalni", false)]
		public static void SaveFileContent(string path, string content) {
			SaveFileContent(path, content, System.Text.Encoding.GetEncoding("windows-1250"));
		}
		/// <summary>
		/// Pouze pro ucely testu a ladeni - jinak je to potreba napsat samostatne, tohle je malo univezralni
		/// </summary>
		/// <param name="path"></param>
		/// <param name="content"></param>
		/// <param name="enc"></param>
		[Obsolete("Pouze pro ucely testu a ladeni - jinak je to potreba napsat samostatne, tohle je malo univezralni", false)]
		public static void SaveFileContent(string path, string content, System.Text.Encoding enc) {
			using (StreamWriter sw = new StreamWriter(path, false, enc)) {//! prepise cely puvodni soubor, parametr append je false
				sw.Write(content);
				sw.Flush(); sw.Close();
			}
		}
		#endregion

		#region Pipe
		public static void Pipe(Stream input, Stream output) { Pipe(input, output, 65536); }
		public static void Pipe(Stream input, Stream output, int bufferSize) {
			byte[] buffer = new byte[bufferSize];
			int size = 0;
			do {
				size = input.Read(buffer, 0, buffer.Length);
				output.Write(buffer, 0, size);
			} while (size > 0);
		}
		public static void Pipe(string fileName, Stream output) {
			using (FileStream file = File.OpenRead(fileName)) {
				Pipe(file, output, 65536);
			}
		}
		public static void Pipe(string fileName, Stream output, int bufferSize) {
			using (FileStream file = File.OpenRead(fileName)) {
				Pipe(file, output, bufferSize);
			}
		}
		[HasTest("T_Pipe")]
		public static void Pipe(Stream input, Stream output, int bufferSize, long startIndex, long endIndex) {
			if (startIndex < 0) startIndex = input.Length + startIndex;
			if (endIndex <= 0 ) endIndex = input.Length + endIndex;
			startIndex = Ints.MoveToInterval(startIndex, 0, input.Length);
			endIndex = Ints.MoveToInterval(endIndex, startIndex, input.Length);
			//
			byte[] buffer = new byte[bufferSize];
			input.Seek(startIndex, SeekOrigin.Begin);
			int size = 0;
			long totalSize = endIndex - startIndex;

			do {
				size = input.Read(buffer, 0, (int)Math.Min(buffer.Length, totalSize));
				output.Write(buffer, 0, size);
				totalSize -= size;
			} while (size > 0 && totalSize > 0);
		}
		public static void Pipe(string srcFileName, string destFileName, int start, int end) {
			using (FileStream src = File.OpenRead(srcFileName)) {
				using (FileStream dest = File.Create(destFileName)) {
					Pipe(src, dest, 65536, start, end);
				}
			}
		}
		#endregion

		#region toto vsechno se hodi pro souborovy system a nahrani souboru na znalostni portal.......(nepouzivano)
		public static bool CanRead(string path) {
			bool readAllow = true;
			try {
				using (FileStream fs = File.OpenRead(path)) { fs.Close(); }
			} catch (UnauthorizedAccessException) { readAllow = false; }
			return readAllow;
		}
		#endregion

		#region Unikátní název souboru nebo adresáre
		/// <summary>
		/// Ze zadaneho jmena zkusi nalezt jmeno pro zalozeni noveho souboru, ktere jeste neexistuje
		/// </summary>
		/// <param name="path"></param>
		/// <param name="fileName"></param>
		/// <param name="maxDelka">pokud vrati vetsi, je orez (používat pouze pro testovací účely!)</param>
		/// <param name="numDelka"></param>
		/// <returns></returns>
		public static string UniqueFileName(string path, string fileName, int maxDelka, int numDelka) {
			string fileNameWE = Path.GetFileNameWithoutExtension(fileName);
			string ext = Path.GetExtension(fileName);
			NameExistsDelegate dlgExists = fName => File.Exists(string.Format("{0}/{1}{2}", path, fName, ext));
			return UniqueName(fileNameWE, maxDelka, numDelka, dlgExists) + ext;
		}
		public delegate bool NameExistsDelegate(string fileNameWE);
		/// <summary>
		/// vypocita jedinecne jmeno, stejny postup vracime do jakehokoliv stejneho bloku, tj. nezavisl na typu (API:103108.001)
		/// Pokud vrati jmeno vetsi než parametr maxDelka, je orez (používat pouze pro testovací účely!)
		/// </summary>
		/// <param name="name"></param>
		/// <param name="maxDelka"></param>
		/// <param name="numDelka"></param>
		/// <param name="dlgExists"></param>
		/// <returns></returns>
		[HasTest("T1")]
		public static string UniqueName(string name, int maxDelka, int numDelka, NameExistsDelegate dlgExists) {
			// kontroly parametru
			if (dlgExists == null) throw new ArgumentNullException("dlgExists");
			if (maxDelka > 0 && name.Length > maxDelka) name = name.Substring(0, maxDelka);
			// maximus je maximus, orezu a teprve pak zkousim
			string newName = name;
			if (!dlgExists(newName)) return newName;
			//
			if (numDelka <= 0) numDelka = 1;
			if (numDelka > 10) numDelka = 10;
			// rozktestuj jmeno, jestli uz tam nejake mam
			int numStart = 1;
			int maxNumCount = (int)Math.Pow(10, numDelka) - 1;
			Regex re = new Regex("_(?<cislo>\\d{" + numDelka + "})$");
			Match m = re.Match(name);
			if (m.Success) {
				int num = m.Groups["cislo"].Value.ToInt();
				string strOld = string.Format("{0:0000000000}", num);
				strOld = strOld.Substring(strOld.Length - numDelka, numDelka);
				strOld = "_" + strOld;
				name = name.RemoveSuffix(strOld, Case.Insenzitive);
				numStart = num + 1;
			}
			if (maxDelka - numDelka - 1 > 0 && name.Length > maxDelka - numDelka - 1)
				name = name.Substring(0, maxDelka - numDelka - 1);
			//
			do {
				if (numStart > maxNumCount) throw new DirectoryOrFileNameException("Soubor není možno založit, všechny názvy byly vyčerpány.");
				string strNum = string.Format("{0:0000000000}", numStart++);
				strNum = strNum.Substring(strNum.Length - numDelka, numDelka);
				newName = string.Format("{0}_{1}", name, strNum);
			} while (dlgExists(newName));
			//
			return newName;
		}
		public static string UniqueDirectoryName(string path, string dirName, int maxDelka, int numDelka) {
			NameExistsDelegate dlgExists;
			dlgExists = delegate(string dName) { return Directory.Exists(string.Format("{0}/{1}", path, dName)); };
			return UniqueName(dirName, maxDelka, numDelka, dlgExists);
		}
		/// <summary>
		/// Unikatni jmeno adresare nebo souboru pod danym adresarem
		/// </summary>
		/// <returns></returns>
		public static string UniqueDirectoryAndFileName(string path, string fileNameWE, string ext, int maxDelka, int numDelka) {
			NameExistsDelegate dlgExists;
			dlgExists = delegate(string name) {
				string dirName = string.Format("{0}/{1}", path, name);
				string fileName = string.Format("{0}/{1}{2}", path, name, ext);
				return Directory.Exists(dirName) || File.Exists(fileName);
			};
			return UniqueName(fileNameWE, maxDelka, numDelka, dlgExists);
		}
		#endregion

		public static string GetLastNumberedFile(string fullFileName) {
			string path = Path.GetDirectoryName(fullFileName);
			string filePattern = Path.GetFileName(fullFileName);
			string lastFileName = null;
			int lastFileNumber = 0;
			string[] allFiles = Directory.GetFiles(path, filePattern);
			foreach (string f in allFiles) {
				string baseName = Path.GetFileNameWithoutExtension(f);
				Match match = reFileNumber.Match(baseName);
				if (match.Success) {
					int num = match.Groups["n"].Value.ToInt();
					if (num > lastFileNumber) {
						lastFileName = f;
						lastFileNumber = num;
					}
				}
			}
			if (lastFileName != null) lastFileName = Path.GetFileName(lastFileName);
			return lastFileName;
		}
		/// <summary>
		/// Vraci nazev jedinecneho souboru pod path
		/// </summary>
		/// <param name="path"></param>
		/// <param name="extension"></param>
		/// <returns></returns>
		public static string TempName(string path, string extension) {
			if (extension == null) throw new ArgumentNullException("extension");
			if (extension.Length == 0 || extension[0] != '.') extension = "." + extension;
			if (path == null) throw new ArgumentNullException("path");
			// loop
			string ret = null;
			Random r = new Random();
			while (ret == null) {
				ret = Path.Combine(path, string.Format("{0:00000000}{1}", r.Next(99999999 - 1) + 1, extension));

				// check not exists
				if (File.Exists(ret)) ret = null;
			}
			return ret;
		}
		/// <summary>
		/// Vraci nazev jedinecneho adresare po path
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static string DirectoryTempName(string path) {
			if (path == null) throw new ArgumentNullException("path");
			// loop
			string ret = null;
			Random r = new Random();
			while (ret == null) {
				ret = Path.Combine(path, string.Format("{0:00000000}", r.Next(99999999 - 1) + 1));

				// check not exists
				if (Directory.Exists(ret)) ret = null;
			}
			return ret;
		}
		/// <summary>
		/// Vraci velikost souboru podle nazvu souboru. Pokud neexistuje, vraci 0.
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static long FileSize(string filePath) {
			FileInfo fi = new FileInfo(filePath);
			long ret = 0;
			try {
				if (fi.Exists) ret = fi.Length;
			} catch (IOException) {
			}
			return ret;
		}

		#region Jméno pro uložení (pro CD Joliet)
		/// <summary>
		/// Nastavuje jmeno pdprece takove, aby bylo vyhovujici pro CD-ROM Joliet.
		/// </summary>
		/// <param name="pathElement">Retezec, ve kterem je odstraneno vsechno krome a-z, A-Z, cisel, mezery a znaku _ , ~ ! + # % ^ & [ ] { } § ©
		/// a znaky z ceho se umi delat akcent, je vcetne nazvu zbave a nahradi _</param>
		/// <returns></returns>
		public static string NazevJoliet(string pathElement) {
			return NazevJoliet(pathElement, null, false);
		}
		/// <summary>
		/// Nastavuje jmeno cdprojektu takove, aby bylo vyhovujici pro CD-ROM Joliet.
		/// </summary>
		/// <param name="pathElement">Retezec, ve kterem je odstraneno vsechno krome a-z, A-Z, cisel, mezery a znaku _ , ~ ! + # % ^ & [ ] { } § ©
		/// a znaky z ceho se umi delat akcent, je vcetne nazvu zbave a nahradi _</param>
		/// <param name="addChars">Kolekce povolenych znaku navic</param>
		/// <param name="allowEmpty">Je-li false, pak kdyz je vysledek prazdny, da se _</param>
		/// <returns></returns>
		[HasTest("T_NazevJoliet")]
		public static string NazevJoliet(string pathElement, string addChars, bool allowEmpty) {
			if (pathElement == null) throw new ArgumentNullException("pathElement");
			if (pathElement == "" & allowEmpty) return "";
			//
			string nazevJolietLat = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			string nazevJolietCZ = "ŠŚŤŽŹšśťžźŁĄŞŻłµąşĽľżŔÁÂĂÄĹĆÇČÉĘËĚÍÎĎĐŃŇÓÔŐÖŘŮÚŰÜÝŢßŕáâăäĺćçčéęëěíîďđńňóôőöřůúűüýţ";
			string nazevJolietVse = "€© _-,~!+#%^&=[]{}§";
			string nazevJoliet = nazevJolietLat + nazevJolietCZ + nazevJolietVse;
			//
			if (addChars != null) nazevJoliet += addChars;
			string text = pathElement;
			string s = "";
			for (int i = 0; i < text.Length; i++)
				s += (nazevJoliet.IndexOf(text[i]) > -1 ? text[i] : ' ');
			while (s.IndexOf("  ") > -1) s = s.Replace("  ", " ");
			s = s.Trim('_', ' ');
			if (s == "" && !allowEmpty)
				s = "_";
			return s;
		}
		
		/// <summary>
		/// Nastavuje jmeno cdprojektu takove, aby bylo vyhovujici pro CD-ROM Joliet.
		/// </summary>
		/// <param name="pathElement">Retezec, ve kterem je odstraneno vsechno krome a-z, A-Z, cisel, mezery a znaku _ 
		/// a znaky z ceho se umi delat akcent, je vcetne nazvu zbave a nahradi _</param>
		/// <returns></returns>
		public static string NazevAscii(string pathElement) {
			return NazevAscii(pathElement, null, false);
		}
		/// <summary>
		/// Nastavuje jmeno cdprojektu takove, aby bylo vyhovujici pro CD-ROM Joliet.
		/// </summary>
		/// <param name="pathElement">Retezec, ve kterem je odstraneno vsechno krome a-z, A-Z, cisel, mezery a znaku _, ~ ! + # % ^ & [ ] { } § ©
		/// a znaky z ceho se umi delat akcent, je vcetne nazvu zbave a nahradi _</param>
		/// <param name="addChars">Kolekce povolenych znaku navic</param>
		/// <param name="allowEmpty">Je-li false, pak kdyz je vysledek prazdny, da se _</param>
		/// <returns></returns>
		[HasTest("T_NazevAscii1, T_NazevAscii2, T_NazevAscii3")]
		public static string NazevAscii(string pathElement, string addChars, bool allowEmpty) {
			if (pathElement == null) throw new ArgumentNullException("pathElement");
			if (pathElement == "" & allowEmpty) return "";
			//
			string nazevAscii = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_";
			if (addChars != null) 
				nazevAscii += addChars;
			char replacechar = addChars != null && addChars.IndexOf(' ') > -1 ? ' ' : '_';
			string text = TextEncondings.RemoveAccents(pathElement);
			string s = "";
			for (int i = 0; i < text.Length; i++)
				s += (nazevAscii.IndexOf(text[i]) > -1 ? text[i] : replacechar);
			while (s.IndexOf("  ") > -1) s = s.Replace("  ", " ");
			while (s.IndexOf("__") > -1) s = s.Replace("__", "_");
			s = s.Trim('_', ' ');
			if (s == "" && !allowEmpty)
				s = "_";
			return s;
		}
		#endregion

		#region Jméno pro uložení (pro CD Joliet)
		/// <summary>
		/// Nastavuje jmeno pdprece takove, aby bylo vyhovujici pro CD-ROM Joliet.
		/// </summary>
		/// <param name="fileName">Retezec, ve kterem nazev a jeho pripona</param>
		/// <returns></returns>
		[HasTest("T_SouborNazevAscii")]
		public static string SouborNazevAscii(string fileName) {
			return SouborNazevAscii(fileName, null);
		}

		[HasTest("T_SouborNazevAscii2")]
		public static string SouborNazevAscii(string fileName, string addChars) {
			if (fileName == null) throw new ArgumentNullException("fileName");
			int extStart = fileName.LastIndexOf('.');
			string name, ext;
			if (extStart == 0) // soubor je pouze priponou = .gif jako nazev souboru
			{
				name = "";
				ext = fileName;
			} else if (extStart > 0) {
				name = fileName.Substring_ext(0, extStart);
				ext = fileName.Substring_ext(extStart, 0);
			} else {
				name = fileName;
				ext = "";
			}
			//
			name = NazevAscii(name, addChars, false);
			ext = NazevAscii(ext, addChars, true);
			if (ext != "" && ext[0] != '.') name = name + "." + ext;
			else name += ext;
			return name;
		}
		#endregion
		#region Jméno pro uložení (pro CD Joliet)
		/// <summary>
		/// Nastavuje jmeno pdprece takove, aby bylo vyhovujici pro CD-ROM Joliet.
		/// </summary>
		/// <param name="fileName">Retezec, ve kterem nazev a jeho pripona</param>
		/// <returns></returns>
		[HasTest("T_SouborNazevJoliet")]
		public static string SouborNazevJoliet(string fileName) {
			return SouborNazevJoliet(fileName, null);
		}
		public static string SouborNazevJoliet(string fileName, string addChars) {
			if (fileName == null) throw new ArgumentNullException("fileName");
			int extStart = fileName.LastIndexOf('.');
			string name, ext;
			if (extStart == 0) // soubor je pouze priponou = .gif jako nazev souboru
			{
				name = "";
				ext = fileName;
			} else if (extStart > 0) {
				name = fileName.Substring_ext(0, extStart);
				ext = fileName.Substring_ext(extStart, 0);
			} else {
				name = fileName;
				ext = "";
			}
			//
			name = NazevJoliet(name, addChars, false);
			ext = NazevJoliet(ext, addChars, true);
			if (ext != "" && ext[0] != '.') name = name + "." + ext;
			else name += ext;
			return name;
		}
		#endregion
	}
}
