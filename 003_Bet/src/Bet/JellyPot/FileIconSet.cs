using System;
using System.Collections.Generic;
using System.Xml;
using GalviRen;
using Bet.WebUtils;

namespace Bet.JellyPot {

	// Reprezentuje sadu ikon pro adresaře a soubory.
	public class FileIconSet {

		public string path { get; protected set; }
		public int width { get; protected set; }
		public int height { get; protected set; }

		protected FileIconSet() {}

		protected FileIconSet(XmlNode n) {
			path = XmlUtils.Attribute(n, "path");
			width = XmlUtils.Attribute(n, "width").ToInt();
			height = XmlUtils.Attribute(n, "height").ToInt();
		}

		// Najde nastavení ikonové sady podle jejího jména. Pro prázdné jméno vrací defaultní, jestliže nelze najít, vrací null.
		public static FileIconSet Get(string setName)
		{
			if (setName == null || setName == "") {
				return GetDefault();
			}
			// Built-in names are resolved before the config, so a config set cannot override them.
			if (systemSets.ContainsKey(setName)) {
				return GetSystemSet(setName);
			}
			// A quote would close the XPath string literal in the query below, so such a name is
			// treated as not found.
			if (setName.Contains("\"")) return null;

			XmlNode n = AddInsConfig.Current.GetNode("/FileIconSet[@name=\"{0}\"]", setName);
			return n != null ? new FileIconSet(n) : null;
		}

		// Vrací defaultní sadu ikon (buď tu nastavenou v addins.config, nebo systémovou).
		public static FileIconSet GetDefault()
		{
			XmlNode n = AddInsConfig.Current.GetNode("/FileIconSet[@isDefault=\"true\"]");
			// Without a configured default, the built-in 16 px set is used.
			return n != null ? new FileIconSet(n) : GetSystemDefault();
		}

		// Vrací systémovou výchozí sadou ikon.
		public static FileIconSet GetSystemDefault()
		{
			FileIconSet fis = new FileIconSet();
			fis.path = Glob.AdminUiPath + "/AppLibs/fileIcons/fileIcons16";
			fis.width = 16;
			fis.height = 16;
			return fis;
		}

		// Seznam systémových ikonových sad.
		// Kontroluje se pri validaci addins.config, aby nemohly vzniknout kolize.
		internal readonly static Dictionary<string, int> systemSets =
			new Dictionary<string, int> {
				{ "default16", 16 },
				{ "default32", 32 },
				{ "default48", 48 },
				{ "default64", 64 },
				{ "default96", 96 },
				{ "default128", 128 },
				{ "default256", 256 },
			};

		// Vrací systemovou sadu ikon podle poskytnutého jména.
		protected static FileIconSet GetSystemSet(string setName)
		{
			// The number gives both the size and the folder suffix, e.g. "default32" gives
			// fileIcons32 at 32x32.
			int n = systemSets[setName];
			FileIconSet fis = new FileIconSet();
			fis.path = Glob.AdminUiPath + "/AppLibs/fileIcons/fileIcons" + n;
			fis.width = n;
			fis.height = n;
			return fis;
		}

	}
}
