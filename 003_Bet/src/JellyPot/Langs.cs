/*
 * Loads the site's configured languages and stores text that can vary by language. LangDefinition
 * objects come from the Language elements under /Languages in the site config, and reads go
 * through SiteConfigCacheObject. The Language struct identifies a language only by its lowercased
 * name. LangUtils answers questions about the configuration and picks the client or requested
 * language. LangValues holds one value, either as a single string or as a dictionary keyed by
 * language name, parses it from XML and writes it back in configured-language order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bet.WebUtils;
using GalviRen;
using System.Globalization;
using System.Xml;
using System.IO;
using Bet.AppBase;

namespace Bet.JellyPot {
	/// <summary>
	/// One configured language. The constructor is protected, so instances in this code come only
	/// from GetAllDefinitionsForCache.
	/// </summary>
	public class LangDefinition {
		protected string _name;
		protected string _title;
		protected string _fulltextLanguage;
        /// <summary>
        /// Raw culture attribute; it stays empty when the attribute is absent, and cultureName then
        /// falls back.
        /// </summary>
        protected string _cultureName;

        public string name {
			get { return _name; }
		}

		public string title {
			get { return _title; }
		}

		public string fulltextLanguage {
			get { return _fulltextLanguage; }
		}

        public string cultureName {
            // An explicit culture attribute wins; when it is empty the culture name is derived
            // from the language name by CultureUtils.
            get {
                if (_cultureName != "") return _cultureName;
                return CultureUtils.GetCultureName(name);
            }
        }

        public CultureInfo cultureInfo {
            get {
                // Creates a new CultureInfo on each call; the constructor throws when the name is
                // not a culture the runtime recognises.
                CultureInfo ret = new CultureInfo(cultureName);
                return ret;
            }
        }

		/// <summary>
		/// Extra browser language names that GetClientLang maps to this language; null when the
		/// attribute is empty.
		/// </summary>
		public string[] relatedLangs {
			get; protected set;
		}

		public Language lang {
			// Language lowercases its name, so lang.name can differ in case from name, e.g. "DE"
			// becomes "de".
			get {
				return new Language(_name);
			}
		}

		/// <summary>
		/// A missing title or fulltextLanguage defaults to the name, so &lt;Language name="de"/&gt;
		/// gets title "de" and fulltextLanguage "de".
		/// </summary>
		protected LangDefinition(XmlNode n) {
			_name = XmlUtils.Attribute(n, "name");
			_title = XmlUtils.Attribute(n, "title");
			if (_title == "") _title = _name;
			_fulltextLanguage = XmlUtils.Attribute(n, "fulltextLanguage");
			if (_fulltextLanguage == "") _fulltextLanguage = _name;
			_cultureName = XmlUtils.Attribute(n, "culture");
			this.relatedLangs = ParseRelatedLangs(XmlUtils.Attribute(n, "relatedLangs"));
		}

		private static string[] ParseRelatedLangs(string ls) {
			string[] parsedLs = Strings.SplitAndTrim(ls, ",");
			// A lone empty entry, as produced for an empty attribute, becomes null, so callers
			// test for null rather than matching a blank name.
			if (parsedLs != null && parsedLs.Length == 1 && parsedLs[0] == "") parsedLs = null;
			return parsedLs;
		}

		public static LangDefinition Get(Language lang) {
			return Get(lang.name);
		}

		public static LangDefinition Get(string langName) {
			return SiteConfigCacheObject.GetLang(langName);
		}

		public static LangDefinition[] GetAllDefinitions() {
			return SiteConfigCacheObject.GetLangs();
		}

		/// <summary>
		/// Builds the definitions straight from the config. Only element children named Language
		/// count, and they keep their document order. A missing /Languages node gives an empty
		/// array.
		/// </summary>
		internal static LangDefinition[] GetAllDefinitionsForCache() {
			XmlNode rootNode = SiteConfig.Current.GetNode("/Languages");
			if (rootNode == null) return new LangDefinition[0];

			List<LangDefinition> res = new List<LangDefinition>();
			foreach (XmlNode node in rootNode.ChildNodes) {
				if (node.NodeType != XmlNodeType.Element) continue;
				if (node.Name != "Language") continue;
				res.Add(new LangDefinition(node));
			}

			return res.ToArray();
		}


	}

	/// <summary>
	/// Value type whose identity is its lowercased name. default(Language) has a null name, unlike
	/// Empty, whose name is "".
	/// </summary>
	[Serializable]
	public struct Language {
		private string _name ;

		public string name {
			get { return _name; }
		}

		public CultureInfo cultureInfo {
			get {
				LangDefinition ld = LangDefinition.Get(this);
				// Unconfigured languages, including Empty, get the invariant culture.
				CultureInfo ret = ld == null ? CultureInfo.InvariantCulture : ld.cultureInfo;
				return ret;
			}
		}

		internal Language(string langName) {
			if (langName == null) throw new ArgumentNullException("lang");
			// Lowercasing here is why "DE" and "de" compare equal and why dictionary keys in
			// LangValues are lowercase.
			_name = langName.ToLower();
		}

        public static Language Empty {
            get { return new Language(""); }
        }

        public static Language Get(string langName) {
            return new Language(langName);
        }
        public static bool operator ==(Language lang1, Language lang2) {
            return lang1.name == lang2.name;
        }

        public static bool operator !=(Language lang1, Language lang2) {
            return lang1.name != lang2.name;
        }

        public override bool Equals(object obj) {
            if (!(obj is Language)) return false;
            return this == (Language)obj;
        }

        /// <summary>
        /// Hashes the same name that == compares, so equal languages hash alike.
        /// </summary>
        public override int GetHashCode() {
            return this.name.GetHashCode();
        }
    }

    public class LangUtils {
		protected LangUtils() {
		}

		public static bool isAnyLang { get { return langCount > 0; } }
		public static bool isManyLangs { get { return langCount > 1; } }

		protected static int langCount {
			get {
				// Queries the config on every call; isAnyLang and isManyLangs are not cached.
				return SiteConfig.Current.GetNodes("/Languages/Language").Count;
			}
		}

		public static bool isLangDefined(string langName) {
			return SiteConfig.Current.GetNode("/Languages/Language[@name=\"{0}\"]", XmlUtils.ToXmlAttribute(langName)) != null;
		}

		public static bool isReservedLangName(string langName) {
			// Fixed list, compared case-sensitively.
			bool ret = langName == "cs" || langName == "cz" || langName == "en" || langName == "lang" || langName == "lg";
			return ret;
		}

		public static Language DefaultLang {
			get {
				string langName = SiteConfig.Current.GetNodeValue("/Languages/Language/@name");
				return new Language(langName);
			}
		}

		public static LangDepend ParseForField(string s) {
			LangDepend ret = LangDepend.None;
			// "full" means Values for a single field; "items" and any unknown string give None.
			if (s == "first") ret = LangDepend.FirstValue;
			else if (s == "firstValue") ret = LangDepend.FirstValue;
			else if (s == "values") ret = LangDepend.Values;
			else if (s == "full") ret = LangDepend.Values;
			return ret;
		}

		public static LangDepend ParseForCollection(string s) {
			LangDepend ret = LangDepend.None;
			// Only "items" and "full" are recognised; everything else gives None.
			if (s == "items") ret = LangDepend.Items;
			else if (s == "full") ret = LangDepend.Items;
			return ret;
		}

		public static LangDepend ParseForFieldCollection(string s) {
			LangDepend ret = LangDepend.None;
			// Accepts every keyword, but "full" resolves to Values, not Items.
			if (s == "first") ret = LangDepend.FirstValue;
			else if (s == "firstValue") ret = LangDepend.FirstValue;
			else if (s == "values") ret = LangDepend.Values;
			else if (s == "items") ret = LangDepend.Items;
			else if (s == "full") ret = LangDepend.Values;
			return ret;
		}

		internal static bool IsLangDepend(string s) {
			// Only "" and "none" count as not dependent, so "items", unknown words and null all
			// return true.
			return s != "" && s != "none";
		}

		public static string FulltextName(Language lang) {
			// Reads the config directly rather than through the cached LangDefinition, with the
			// same fallback to the language name.
			string ret = SiteConfig.Current.GetNodeValue("/Languages/Language[@name=\"{0}\"]/@fulltextLanguage", XmlUtils.ToXmlAttribute(lang.name));
			if (ret == "") ret = lang.name;
			return ret;
		}

        public static string LangIsoName(Language lang){
            // Only "cz" is remapped; every other name passes through unchanged.
            if (lang.name == "cz") return "cs";
            else
                return lang.name;
        }
        public static LangDefinition[] GetLangDefinitions() {
			return LangDefinition.GetAllDefinitions();
		}

		public static LangDefinition GetLangDefinition(string langName) {
			return LangDefinition.Get(langName);
		}

		/// <summary>
		/// Never returns an empty array: with no configured languages it yields a single
		/// Language.Empty, so per-language loops still get one slot.
		/// </summary>
		public static Language[] GetLanguages() {
			List<Language> all = new List<Language>();
			LangDefinition[] ld = GetLangDefinitions();
			foreach (LangDefinition l in ld) {
				all.Add(l.lang);
			}
			
			if (all.Count == 0) all.Add(Language.Empty);
			return all.ToArray();
		}

		public static Language[] GetLanguages(CmsFieldType ft) {
			// Items-dependent fields vary per item, not per language, so the field itself keeps a
			// single slot.
			if (ft.langDepend == LangDepend.None || ft.langDepend == LangDepend.Items)
				return new Language[] { Language.Empty };
			else
				return GetLanguages();
		}

		/// <summary>
		/// The browser's preference order wins over config order. Within each definition the exact
		/// name is checked before related names, ignoring case. For example, if the browser sends
		/// "sk" then "en" and "cs" lists relatedLangs "sk", the result is cs.
		/// </summary>
		public static Language GetClientLang() {
			LangDefinition[] myLangs = GetLangDefinitions();
			foreach (Browser.Lang lang in Browser.Languages) {
				foreach (LangDefinition d in myLangs) {
					if (Strings.Compare(lang.langName, d.name, Case.Insenzitive)) return d.lang;
					if (d.relatedLangs != null) {
						foreach(string related in d.relatedLangs)
							if (Strings.Compare(lang.langName, related, Case.Insenzitive)) return d.lang;
					}
				}
			}

			return Language.Empty;
		}

		internal static Language GetRequestedLang(string langDir) {
			// With fewer than two languages the directory is ignored. An undefined directory falls
			// back to DefaultLang, and the XPath match on the name attribute is case-sensitive.
			if (!isManyLangs) return DefaultLang;
			Language lang = isLangDefined(langDir) ? new Language(langDir) : DefaultLang;
			return lang;
		}

		public static string TranslateUrl(string url, Language targetLang) {
			Url myUrl = new Url(url);
			Url newUrl = myUrl.GetTranslation(targetLang);
			return newUrl.fullUrl;
		}



	}

	/// <summary>
	/// A None value lives in _simpleValue and a language-dependent value in _compValue, keyed by
	/// lowercased language name.
	/// </summary>
	[Serializable]
	public class LangValues {
		public delegate string LangValueParser(XmlNode n);
		public delegate void LangValueCoder(XmlTextWriter w, CmsFieldType fType, string value);

		
		/// <summary>
		/// Items is folded to None in the constructor, so this holds only None, FirstValue or
		/// Values.
		/// </summary>
		private LangDepend _langDepend;
		private string _simpleValue;
		private Dictionary<string, string> _compValue;


		/// <summary>
		/// With FirstValue, a missing or empty entry falls back to the default language. For
		/// example, with {en:"Hi"}, default en and a request for cs, FirstValue returns "Hi" and
		/// Values returns "".
		/// </summary>
		public string GetValue(Language lang) {
			if(_langDepend == LangDepend.None)
				return _simpleValue;
			else {
				string val = (_compValue.ContainsKey(lang.name)) ? _compValue[lang.name] : "";

				if (val == "" && _langDepend == LangDepend.FirstValue) {
					string defLang = LangUtils.DefaultLang.name;
					val = _compValue.ContainsKey(defLang) ? _compValue[defLang] : "";
				}
				
				return val;
			}
		}

		/// <summary>
		/// Languages come back in dictionary key order, not config order.
		/// </summary>
		public Language[] GetLangs() {
			if (_langDepend == LangDepend.None)
				return new Language[] { Language.Empty } ;
			else {
				List<Language> langs = new List<Language>();
				foreach (string lang in _compValue.Keys)
					langs.Add(Language.Get(lang));
				return langs.ToArray();
			}
		}

		/// <summary>
		/// In None mode the language argument is ignored.
		/// </summary>
		public void SetValue(Language lang, string value) {
			if(_langDepend == LangDepend.None)
				_simpleValue = value;
			else
				_compValue[lang.name] = value;
		}

		/// <summary>
		/// Leaves both stores null; FromString and Parse fill one of them.
		/// </summary>
		protected LangValues(LangDepend langDepend) {
			_langDepend = langDepend;
			if(_langDepend == LangDepend.Items) _langDepend = LangDepend.None;
		}

        /// <summary>
        /// Copies the entries into a fresh dictionary, so later SetValue calls on either object
        /// don't affect the other.
        /// </summary>
        internal LangValues(LangValues copyFrom) {
            _langDepend = copyFrom._langDepend;
            _simpleValue = copyFrom._simpleValue;
            if(copyFrom._compValue != null) {
                _compValue = new Dictionary<string, string>();
                foreach(string key in copyFrom._compValue.Keys) {
                    _compValue.Add(key, copyFrom._compValue[key]);
                }
            }
        }

		public static LangValues FromString(LangDepend langDepend, string value) {
			LangValues lv = new LangValues(langDepend);
			if (langDepend == LangDepend.None) {
				lv._simpleValue = value;
			} else {
				lv._compValue = new Dictionary<string, string>();
				// The initial text is stored only under the default language.
				lv._compValue[LangUtils.DefaultLang.name] = value;
			}
			return lv;
		}

		/// <summary>
		/// Reconciles parsed storage with the mode. Plain text under a language-dependent mode
		/// moves to the default language key. Per-language content under None collapses to the
		/// default language's entry, or "" if it is absent. When the default is Empty, the first
		/// dictionary entry is used instead.
		/// </summary>
		private void AdjustLang() {
			if(_compValue == null && _simpleValue != null && _langDepend != LangDepend.None) {
				_compValue = new Dictionary<string, string>();
				_compValue[LangUtils.DefaultLang.name] = _simpleValue;
				_simpleValue = null;
			} 
			if(_simpleValue == null && _compValue != null && _langDepend == LangDepend.None) {
				if (LangUtils.DefaultLang == Language.Empty) {
					foreach (string lang in _compValue.Keys) {
						_simpleValue = _compValue[lang];
						break;
					}
				} else {
					_simpleValue = _compValue.ContainsKey(LangUtils.DefaultLang.name) ? _compValue[LangUtils.DefaultLang.name] : "";
				}
				_compValue = null;
			}
		}

		internal static string DefaultParser(XmlNode n) {
			return n.InnerText;
		}

		public static LangValues Parse(LangDepend langDepend, XmlNode n) {
			return Parse(langDepend, n, new LangValueParser(LangValues.DefaultParser));
		}

		/// <summary>
		/// The parser delegate decides how each node turns into a string.
		/// </summary>
		public static LangValues Parse(LangDepend langDepend, XmlNode n, LangValueParser parser) {
			LangValues lv = new LangValues(langDepend);
			lv.InnerParse(n, parser);
			return lv;
		}

		/// <summary>
		/// The first pass only decides the format: any Lang child, or any child named after a
		/// configured language, switches to per-language parsing. The second pass then keys every
		/// element child, even unrecognised ones, by its lowercased name; a duplicate name
		/// overwrites the earlier entry.
		/// </summary>
		private void InnerParse(XmlNode n, LangValueParser dlgParser) {
			bool hasLangs = false;
			foreach(XmlNode c in n.ChildNodes) {
				if(c.NodeType != XmlNodeType.Element) continue;
				if(c.Name == "Lang") {
					hasLangs = true;
					break;
				} else {
					if(LangUtils.isLangDefined(c.Name)) {
						hasLangs = true;
						break;
					}
				}
			}

			if(hasLangs) {
				_compValue = new Dictionary<string, string>();
				foreach(XmlNode c in n.ChildNodes) {
					if(c.NodeType != XmlNodeType.Element) continue;
					if(c.Name == "Lang") {
						_compValue[XmlUtils.Attribute(c, "name").ToLower()] = dlgParser(c);
					} else {
						_compValue[c.Name.ToLower()] = dlgParser(c);
					}
				}
			} else {
				_simpleValue = dlgParser(n);
			}

			AdjustLang();
		}

		internal string xmlCode(CmsFieldType fType) {
			return xmlCode(fType, new LangValueCoder(DefaultCoder), false);
		}

		internal string xmlCode(CmsFieldType fType, LangValueCoder dlgCoder) {
			return xmlCode(fType, dlgCoder, false);
		}

		internal string xmlCodeForExport11(CmsFieldType fType) {
			return xmlCode(fType, new LangValueCoder(DefaultCoder), true);
		}

		internal string xmlCodeForExport20(CmsFieldType fType, LangValueCoder dlgCoder) {
			return xmlCode(fType, dlgCoder, false);
		}

#pragma warning disable 0618
		/// <summary>
		/// Writes a fragment with no enclosing element, in config order. Empty values and entries
		/// for unconfigured languages are dropped, and element names use the configured case.
		/// oldFashionedLangs writes &lt;de&gt;…&lt;/de&gt; instead of &lt;Lang name="de"&gt;.
		/// </summary>
		protected string xmlCode(CmsFieldType fType, LangValueCoder dlgCoder, bool oldFashionedLangs) {
			StringBuilder sb = new StringBuilder();
			using(StringWriter sw = new StringWriter(sb)) {
				using(XmlTextWriter w = new XmlTextWriter(sw)) {
					if(_langDepend == LangDepend.None) {
						if(_simpleValue != null && _simpleValue != "") {
							dlgCoder(w, fType, _simpleValue);
						}
					} else {
						foreach(LangDefinition lDef in LangUtils.GetLangDefinitions()) {
							if(_compValue.ContainsKey(lDef.lang.name)) {
								string s = _compValue[lDef.lang.name];
								if(s != null && s != "") {
									if(oldFashionedLangs) {
										w.WriteStartElement(lDef.name);
									} else {
										w.WriteStartElement("Lang");
										w.WriteAttributeString("name", lDef.name);
									}
									dlgCoder(w, fType, s);
									w.WriteEndElement();
								}
							}
						}
					}
				}
			}
			return sb.ToString();
		}
#pragma warning restore 0618

		internal static void DefaultCoder(XmlTextWriter w, CmsFieldType fType, string value) {
			// WriteString escapes markup characters, so the value is written as text.
			w.WriteString(value);
		}

	}

}
