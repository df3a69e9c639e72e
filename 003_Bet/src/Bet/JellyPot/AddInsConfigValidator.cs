/*
 * Checks addins.config and collects any problems in the error lists inherited from
 * AConfigValidator without throwing. Verify stores whether outer-file problems should only warn,
 * then checks the FileIconSet elements, then the TinyConfig elements. Bad names, duplicates, bad
 * attribute values and more than one default go straight into errs. A missing TinyConfig style
 * file or script file goes through AddOuterErr instead. The caller must call ManifestErrors
 * afterwards to log or throw what was collected.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

using Bet.WebUtils;
using GalviRen;

using Bet.AppBase;

namespace Bet.JellyPot {
	internal class AddInsConfigValidator: AConfigValidator {

		internal AddInsConfigValidator(): base(Cfg.AddIns)
		{}

		internal override void Verify(bool skipOuterErrors)
		{
			// This must be set before the checks run, because AddOuterErr reads it when the Tiny
			// file checks report.
			this.skipOuterErrors = skipOuterErrors;

			Main_VerifyFileIconSet();

			// Validace TinyEditoru
			Main_Tiny();

		}

		private void Main_VerifyFileIconSet()
		{
			// Icon set names are compared ignoring case, so "Icons" and "icons" count as
			// duplicates.
			HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			int defCount = 0;
			// Cyklus přes fileIconSet
			foreach (XmlElement x in AddInsConfig.Current.GetNodes("/FileIconSet")) {
				bool ok = true;

				string name = XmlUtils.Attribute(x, "name");
				// systemSets is a plain Dictionary, so this clash with a system name such as
				// default16 is case-sensitive, unlike the duplicate check below.
				if (FileIconSet.systemSets.ContainsKey(name)) {
					errs.Add("Sada ikon *{0}* používá nepovolené jméno (tag FileIconSet, atribut name).", name);
					ok = false;
				}

				// The later checks run only while ok is true, so a name that was rejected gives
				// one error and IS_VerifyTag never sees it.
				if (ok) {
					Regex r = new Regex(@"^[A-Za-z][A-Za-z0-9_]*$", RegexOptions.Compiled);
					if (!r.IsMatch(name)) {
						errs.Add("Jméno *{0}* sady ikon obsahuje nepovolené znaky (tag FileIconSet, atribut name).", name);
						ok = false;
					}
					else {
						if (names.Contains(name)) {
							errs.Add("Jméno *{0}* sady ikon není jedinečné (tag FileIconSet).", name);
							ok = false;
						}
						// The name is added even after a duplicate error, so a third copy is
						// reported again.
						names.Add(name);
					}
				}

				if (ok) IS_VerifyTag(x);

				// Every element is counted here, even one whose name failed, so the limit of one
				// default covers all FileIconSet tags.
				bool isDef = XmlUtils.Attribute(x, "isDefault").ToBool();
				if (isDef) defCount++;
			}
			if (defCount > 1) errs.Add("Jako výchozí smí mít označen nejvýše jeden tag FileIconSet.");
		}

		protected void IS_VerifyTag(XmlElement x)
		{
			string name = XmlUtils.Attribute(x, "name");

			int width = XmlUtils.Attribute(x, "width").ToInt();
			// A width or height that converts to 0 is reported; the message covers both a missing
			// value and an invalid one.
			if (width == 0) errs.Add("Atribut *width* tagu FileIconSet (name=\"{0}\") není uveden, nebo obsahuje neplatnou hodnotu.", name);
			int height = XmlUtils.Attribute(x, "height").ToInt();
			if (height == 0) errs.Add("Atribut *height* tagu FileIconSet (name=\"{0}\") není uveden, nebo obsahuje neplatnou hodnotu.", name);

			string isDef = XmlUtils.Attribute(x, "isDefault");
			// An absent isDefault is allowed; a present one must be exactly lower-case true or
			// false.
			if (isDef != "") {
				Regex r = new Regex(@"^(false|true)$", RegexOptions.Compiled);
				if (!r.IsMatch(isDef)) errs.Add("Atribut *isDefault* tagu FileIconSet (name=\"{0}\") obsahuje neplatnou hodnotu.", name);
			}

			string[] attrs = { "name", "path", "width", "height", "isDefault" };
			foreach (XmlAttribute xa in x.Attributes) {
				// Each attribute outside the five allowed names gives its own error.
				if (!Arr.Contains(attrs, xa.Name)) {
					errs.Add("Tag FileIconSet (name=\"{0}\") obsahuje nepovolený atribut *{1}*.", name, xa.Name);
				}
			}

			string path = XmlUtils.Attribute(x, "path");
			// The path is joined to Glob.LocalAppPath with no separator added, so an empty path
			// tests Glob.LocalAppPath itself.
			if (!Directory.Exists(Glob.LocalAppPath + path)) {
				errs.Add("Atribut *path* tagu FileIconSet (name=\"{0}\") odkazuje na neexistující cestu *{1}*.", name, path);
			}

		}

		protected void Main_Tiny()
		{
			// The name rules are checked once across all TinyConfig elements; each element's files
			// are then checked one by one.
			VerifyTinyName();

			XmlNodeList nl = AddInsConfig.Current.GetNodes("/TinyConfig");
			foreach (XmlElement x in nl) {
				VerifyTinyCss(x);
				VerifyTinyConfig(x);
			}
		}

		protected void VerifyTinyName()
		{
			XmlNodeList nl = AddInsConfig.Current.GetNodes("/TinyConfig");

			// With one TinyConfig, an unnamed element fails only if isDefault reads as false. With
			// two or more, every unnamed element needs isDefault true.
			bool hasNames = nl.Count > 1;
			HashSet<string> names = new HashSet<string>();
			int defCount = 0;
			foreach (XmlElement x in nl) {

				string name = XmlUtils.Attribute(x, "name");
				bool isDef = XmlUtils.Attribute(x, "isDefault").ToBool();
				bool isNotDef = XmlUtils.Attribute(x, "isDefault").ToBool(true) == false;
				string isDefa = XmlUtils.Attribute(x, "isDefault");

				// A bad isDefault value is reported, but the element still goes through the
				// remaining checks.
				if (!Arr.Contains(new string[] { "", "true", "false" }, isDefa)) {
					errs.Add("Tag TinyConfig name={0}: hodnota atributu isDefault není srozumitelná.", name);
				}

				if (name == "") {
					if ((hasNames && !isDef) || (!hasNames && isNotDef)) {
						errs.Add("Pokud je definováno více elementu TinyConfig, musi mit kazdy z nich urcen atribut *name* nebo nastaven atribut *isDefault* na hodnotu true.");
					}
				}

				if (isDef) defCount++;

				if (Strings.Compare(name, "default", Case.Insenzitive)) {
					errs.Add("Element TinyConfig, atribut *name* nesmi mit hodnotu *default*.");
				}
				// Names must match this 3 to 25 character pattern, so "ab" fails on length; unlike
				// icon sets, the uniqueness check below is case-sensitive.
				Regex r = new Regex(@"^[A-Za-z0-9-_]{3,25}$", RegexOptions.Compiled);
				if (name != "" && !r.IsMatch(name)) {
					errs.Add("Element TinyConfig, name={0}:, hodnota atributu *name* neodpovídá předepsaným pravidlům.", name);
				}

				// Unnamed elements are stored as the empty string, so two unnamed TinyConfig
				// elements are reported as not unique.
				if (names.Contains(name)) {
					errs.Add("Název elementu TinyConfig name={0} není jedinečný.", name);
				}
				names.Add(name);

			}
			if (defCount > 1) {
				errs.Add("Nejvýše jeden element TinyConfig může být označen jako výchozí.");
			}
		}

		protected void VerifyTinyCss(XmlElement x)
		{
			string style = XmlUtils.Attribute(x, "style");
			if (style == "") return;

			string name = XmlUtils.Attribute(x, "name");

			// A missing style file is an outer error: only a warning when outer errors are
			// skipped, otherwise a normal error.
			if (!Tiny.IsExistStyleFile(style)) {
				AddOuterErr("Tag TinyConfig name={0}: odkazovaný soubor se stylem {1} na disku neexistuje.", name, style);
			}
		}

		protected void VerifyTinyConfig(XmlElement x)
		{
			string conf = XmlUtils.Attribute(x, "config");
			if (conf == "") return;

			string name = XmlUtils.Attribute(x, "name");

			// config must hold exactly two comma-separated parts, and only the first is looked up
			// on disk. For example, "a.js, b" checks a.js, while "a.js" alone is reported as not
			// understandable.
			string[] ss = Strings.SplitAndTrim(conf, ",");
			if (ss.Length != 2) {
				errs.Add("Tag TinyConfig name={0}: hodnota atributu config není srozumitelná.", name);
				return;
			}
			if (!Tiny.IsExistJsConfigFile(ss[0])) {
				AddOuterErr("Tag TinyConfig name={0}: odkazovaný soubor s konfigurací {1} na disku neexistuje.", name, ss[0]);
			}
		}
	}
}
