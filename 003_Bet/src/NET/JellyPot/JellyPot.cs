using System;
using System.IO;
using System.Linq;
using System.Web.Compilation;
using System.Web.Configuration;
using Bet.AppBase;
using Bet.AppBase.UI;
using System.Xml;
using GalviRen;

namespace Bet.JellyPot
{
	public class VariableList : IVarCollection, IPageableCol
	{
		#region Fields

		protected System.Collections.Generic.List<Variable> _al;

		#endregion

		#region Properties

		/// <summary>
		/// Vraci pocet promennych v seznamu.
		/// </summary>
		public int Count
		{
			get { return _al.Count; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Vraci iterator ktery probehne pres vsechny prvky seznamu.
		/// </summary>
		/// <returns></returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return _al.GetEnumerator();
		}

		/// <summary>
		/// Vraci promennou na indexu <i>idx</i>. 
		/// </summary>
		/// <param name="idx"></param>
		/// <returns></returns>
		public Variable this[int idx]
		{
			get { return _al[idx]; }
		}

		/// <summary>
		/// Vytvori novou prazdnou instanci <see cref="VariableList"/>
		/// </summary>
		public VariableList()
		{
			_al = new System.Collections.Generic.List<Variable>();
		}

		/// <summary>
		/// Prida na konec seznamu promennou <i>v</i>.
		/// </summary>
		/// <param name="v"></param>
		public void Add(Variable v)
		{
			_al.Add(v);
		}

		/// <summary>
		/// Prida vsechny prvky z kolekce <i>col</i> na konec tohoto
		/// seznamu
		/// </summary>
		/// <param name="col"></param>
		public void Add(Collection col)
		{
			foreach (Variable v in col)
				_al.Add(v);
		}

		public void SortPC(Language lang, Order order)
		{
			Sort(lang, order);
		}

		public IPageableCol GetRangePC(int startIdx, int count)
		{
			VariableList vl = new VariableList();
			// GetRange gives the new list its own List, so later sorting of one list leaves the
			// other as it was; a range past Count throws.
			vl._al = _al.GetRange(startIdx, count);
			return vl;
		}

		public void Sort(Language lang, Order order)
		{
			// A null or empty order leaves the list untouched.
			if (order == null || order.IsEmpty)
				return;
			GalviRen.Permutation.Sort(_al, new VariableList.VALComparer(this, lang, order));
		}

		/// <summary>
		/// Returns a new list of the permitted variables; this list is not changed.
		/// </summary>
		public IPageableCol ApplySecurityPC(Language lang, string visibleFor, string hiddenFor)
		{
			VariableList vl = new VariableList();
			for (int i = 0; i < this.Count; i++)
			{
				bool z = SecureUtils.VyhodnotPrava(lang, visibleFor, hiddenFor, this[i]);
				if (z)
					vl.Add(this[i]);
			}
			return vl;
		}

		#endregion

		#region class VALComparer

		protected class VALComparer : IIndexComparer
		{
			protected VariableList source;
			protected Language lang;

			public Order order { get; set; }

			public VALComparer(VariableList source, Language lang, Order order)
			{
				this.source = source;
				this.lang = lang;
				this.order = order;
			}

			#region IComparer Members

			public int Compare(int idx1, int idx2)
			{
				Variable v1 = source[idx1];
				Variable v2 = source[idx2];
				int result = 0;
				// Fields are compared in order; the first non-zero result decides, scaled by the
				// direction's integer value.
				for (int i = 0; i < order.Count; i++)
				{
					IField f1 = v1.GetField(order[i].fieldName);
					IField f2 = v2.GetField(order[i].fieldName);
					result = f1.CompareWith(lang, f2) * (int)order[i].direction;
					if (result != 0)
						break;
				}
				// Pokud jsou stejne, podle indexu, aby zustalo aspon zachovano razeni
				if (result == 0)
					result = idx1.CompareTo(idx2);
				return result;
			}

			#endregion
		}

		#endregion
	}
	public static class VarIdUtils
	{
		/// <summary>
		/// Ids must stay below 62^5 so the five base-62 characters after the salt digit can hold
		/// any valid id.
		/// </summary>
		private const int mxIdValue = 916132832; // = 62 ^ 5

		/// <summary>
		/// Vola se pro generaci kje a v debug modu.
		/// </summary>
		private static bool forDebug = false;


		/// <summary>
		/// vraci true pokud je <paramref name="a"/> validni globalni id ktere je mozno 
		///  zakodovat. V kazdem pripade existuje jen zaporne cislo, ktere lze reprezentovat pouze
		///  ve (signed) integeru ktere nelze zakodovat.
		/// </summary>
		/// <param name="a"></param>
		/// <returns></returns>
		internal static bool IsValidInt(int a)
		{
			return a > 0 && a < mxIdValue;
		}

		/// <summary>
		/// Vraci kod cluzi pri kodovani <paramref name="c"/>
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		private static int GetCodeSalt(int c)
		{
			int result = 0;

			// pridej na zaklade nejake divne podminky necco
			if (c % 2 == 0)
				result += 1;

			if (c % 3 == 2)
				result += 2;

			if (c % 5 == 3)
				result += 4;

			if (c % 7 == 4)
				result += 8;

			if (c % 11 == 5)
				result += 16;

			// The sum can reach 31, so it is reduced to 0..9, one index per character of maskA.
			return result % 10;
		}

		[HasTest("T3")]
		internal static string CodeInt(int a)
		{
			if (forDebug)
				return a.ToString();
			if (a <= 0)
				throw new ArgumentException("Zakodovani je mozno provest pouze pro kladna cisla.", "a");
			if (a >= mxIdValue)
				throw new ArgumentException("Zakodovani je mozno provest pouze pro mensi cisla.", "a");
			string result = InternalCode(a);
			return result;
		}

		[HasTest("Test je soucasti testu T3, T4")]
		private static string InternalCode(int a)
		{
			// Output is always 6 characters: one salt digit and five shifted base-62 digits, least
			// significant first.
			char[] result = new char[6];

			int n = a;
			int salt = GetCodeSalt(a);

			// Prvni znak vzdy A-slozeny z cisel
			result[0] = maskA[salt];
			// Ostatni znaky B-slozene z pismen a cisel 
			for (int i = 1; i < 6; i++)
			{
				// Each position is shifted by i * 10 + salt, so equal digits at different
				// positions encode differently. For a = 1 (salt 0) the maskB indexes are 11, 20,
				// 30, 40, 50.
				int b = (n % 62 + i * 10 + salt) % 62;
				n = n / 62;
				result[i] = maskB[b];
			}
			// Holds for every a below mxIdValue, because five base-62 digits cover the whole
			// range.
			if (n != 0)
				throw new WrongImplementationException("Chybna implementace, Ex. 105");
			return new string(result);
		}

		[HasTest("T3, T4")]
		internal static int DecodeInt(string s)
		{
			// A plain number only comes back here when forDebug is set, which mirrors CodeInt.
			if (forDebug)
				return Conv.ToInt(s);
			int result = -1;
			try
			{
				result = InternalDecode(s);
			}
			catch
			{
				// After a failed decode the plain-number fallback never yields a positive id, so a
				// number typed into a URL cannot stand in for an encoded one.
				result = Conv.ToInt(s, -1);
				if (result > 0)
					result = -1;
			}
			return result;
		}

		[HasTest("Test je soucasti testu T3, T4")]
		private static int InternalDecode(string s)
		{
			if (s.Length != 6)
				throw new ArgumentException("Neplatny retezec", "s");

			System.Collections.Generic.List<char> l = new System.Collections.Generic.List<char>();
			l.AddRange(s);
			int result = 0;

			// Prvni znak urcuje salt;
			int salt = maskA.IndexOf(l[0]);
			if (salt < 0)
				throw new ArgumentException("Neplatny retezec", "s");

			// Ostatni znaky B-slozene z pismen a cisel ... ta vzdycky obsahuji 5 znaku
			for (int i = 5; i > 0; i--)
			{
				int r = maskB.IndexOf(l[i]);
				if (r < 0)
					throw new ArgumentException("Neplatny retezec", "s");
				// Undoes the shift from InternalCode. Adding 620 (10 * 62) keeps the operand
				// non-negative, since C# % keeps the sign and r - salt - 50 can drop to -59.
				r = ((r - salt - 10 * i) + 620) % 62;
				result = result * 62 + r;
			}

			// The salt digit must agree with the decoded value; otherwise the string was not
			// produced by InternalCode.
			if (salt != GetCodeSalt(result))
				throw new ArgumentException("Neplatny retezec", "s");
			return result;
		}

		/// <summary>
		/// maska A (obsahuje pouze cisla, usnadni se generace sari)
		/// </summary>
		private static readonly string maskA = "7360954821";
		/// <summary>
		/// maska B (obsahuje cisla a pismena)
		/// </summary>
		private static readonly string maskB = "jdqghubtckofyzrewxpalmnsviVZSW1P5MJ46L7DTCNUB9320HQEYOKIGXRFA8";

		/// <summary>
		/// Maska odpovidajici lib kodu. Hodi se pro Apache Rewrite rule na zachyceni varID
		/// </summary>
		public static readonly string regexMask = @"[0-9][a-zA-Z0-9]{5}";


		/// <summary>
		/// Generuje id pro promenne.
		/// </summary>
		public class IdGenerator : IIdGenerator
		{
			/// <summary>
			/// Posledni cislo, ktere jsme vygenerovali
			/// </summary>
			protected int lastInt;
			/// <summary>
			/// Generator nahodnych cisel
			/// </summary>
			protected Random r;
			/// <summary>
			/// Vytvori novou instanci <see cref="IdGenerator"/>
			/// </summary>
			public IdGenerator()
			{
				r = new Random();
				lastInt = 0;
			}
			#region IIdGenerator Members

			/// <summary>
			/// Bude volat <see cref="NextRandom"/> nebo v debug rezimu <see cref="NextTiny"/>.
			/// </summary>
			/// <returns></returns>
			public int Next()
			{
				if (forDebug)
					return NextTiny();
				return NextRandom();
			}

			/// <summary>
			/// vraci nahodne cislo od 1 do <see cref="mxIdValue"/>. Dalo by se predelat tak, 
			/// ze se vybira nahodne, ale v intervalu navazujicim na maximalni
			/// id.
			/// </summary>
			/// <returns></returns>
			protected int NextRandom()
			{
				// The upper bound is exclusive, giving 1..mxIdValue - 1, the range IsValidInt
				// accepts.
				return r.Next(1, VarIdUtils.mxIdValue);
			}

			/// <summary>
			/// vraci nahodne cislo od 1 do 9. 
			/// </summary>
			/// <returns></returns>
			public int NextTiny()
			{
				return r.Next(1, 10);
			}

			/// <summary>
			/// vraci postupne pokracujici cislovani.
			/// </summary>
			/// <returns></returns>
			public int NextDeterministic()
			{
				lastInt++;
				return lastInt;
			}

			#endregion
		}

		/// <summary>
		/// Rozhrani pro generatory ID
		/// </summary>
		public interface IIdGenerator
		{
			/// <summary>
			/// Vraci vhodnou hodnotu pro id
			/// </summary>
			/// <returns></returns>
			int Next();
		}
	}
	/// <summary>
	/// Trida, ktera zajistuje praci s robotama.
	/// </summary>
	public class RobotUtils
	{
		public static void SaveToCache(string[] defs)
		{
			CacheManager.SaveSliding(Ca.Robots, defs, TimeSpan.FromMinutes(15));
		}

		protected static string[] GetFromCache()
		{
			Object o = CacheManager.Get(Ca.Robots);
			return (string[])o;
		}

		protected static string[] GetRobotsDefs()
		{
			// Vsechny definice robotu se nahraji z konfiguracniho souboru robots.config
			string robotConfigPath = System.Web.HttpContext.Current.Server.MapPath(Glob.AppPath + @"" + Glob.AdminPath + "/Misc/robots.config");
			XmlDocument robots = XmlUtils.LoadXml(robotConfigPath);
			System.Collections.Generic.List<string> l = new System.Collections.Generic.List<string>();
			foreach (XmlNode robot in robots.DocumentElement.ChildNodes)
			{
				// Whitespace and comment nodes are skipped; each element's text is one user-agent
				// string.
				if (robot.NodeType != XmlNodeType.Element)
					continue;
				l.Add(robot.InnerText);
			}
			return l.ToArray();
		}

		/// <summary>
		/// Vraci true pokud je aktualni pozadavek od robota. 
		/// </summary>
		/// <returns></returns>
		public static bool IsRobot()
		{
			// A cache miss reloads robots.config and caches it for 15 sliding minutes.
			string[] robotDefs = GetFromCache();

			if (robotDefs == null)
			{
				robotDefs = GetRobotsDefs();
				SaveToCache(robotDefs);
			}

			string userAgent = System.Web.HttpContext.Current.Request.UserAgent;
			userAgent = Conv.ToStringN(userAgent);

			// Porovnavame pro vsechny robota. 
			bool result = Arr.Contains(robotDefs, userAgent);

			// Zkusime prijmout i user agent ktery obsahuje rec BOT pokud tam neni 
			//  referer. 
			if (!result)
			{
				// Without a Referer, any user agent containing "bot" in any letter case also
				// counts as a robot.
				if (System.Web.HttpContext.Current.Request.Headers["Referer"] == null)
					if (userAgent.ToLower().Contains("bot"))
						result = true;
			}
			return result;
		}
	}
	public static class Tiny
	{
		public static string TinyDir
		{
			get { return Glob.AdminPath + @"/tiny_mce"; }
		}
		public static string MainJsFile
		{
			get { return "tinymce.min.js"; }
		}
		public static string MainJsFile_Debug
		{
			get { return @"tinymce.min.js"; }
		}
		public static string MainJsFilePath
		{
			get { return TinyDir + "/" + MainJsFile; }
		}

		public static bool IsInstalled
		{
			get { return System.IO.File.Exists(System.Web.HttpContext.Current.Server.MapPath(Glob.AppPath + MainJsFilePath)); }
		}

		public static bool IsExistStyleFile(string filePath)
		{
			var nameNorm = filePath.Replace("\\", "/");
			nameNorm = "/" + Strings.RemovePrefix(nameNorm, "/", Case.Senzitive);
			return File.Exists(Glob.LocalAppPath + nameNorm);
		}
		public static string StyleFile(string filePath)
		{
			var nameNorm = filePath.Replace("\\", "/");
			nameNorm = "/" + Strings.RemovePrefix(nameNorm, "/", Case.Senzitive);
			return Glob.AppPath + nameNorm;
		}
		public static bool IsExistJsConfigFile(string filePath)
		{
			var name = filePath.Replace("\\", "/");
			name     = "/" + Strings.RemovePrefix(name, "/", Case.Senzitive);

			return File.Exists(Glob.LocalAppPath + name);
		}
		public static bool IsConfigExists(string name)
		{
			var cfgs = GetConfigNames();
			return Arr.Contains(cfgs, name);
		}

		public static string[] GetConfigNames()
		{
			var list = new System.Collections.Generic.List<string>();

			foreach (XmlElement ex in AddInsConfig.Current.GetNodes("/TinyConfig"))
			{
				var attrName = XmlUtils.Attribute(ex, "name");
				// Configs with an empty name cannot be referred to and are left out.
				if (attrName != "")
					list.Add(attrName);
			}
			return list.ToArray();
		}
	}
	public class TinyConfig
	{
		protected string _fieldName;

		protected string _jsLib;
		protected string _jsFunction;
		protected string _jsCode;
		protected string _cssFile;

		public string cssFileJs
		{
			get
			{
				if (_cssFile != null)
					return string.Format("'{0}'", _cssFile);
				else
					return "undefined";
			}
		}

		public string configJs
		{
			get
			{
				if (_jsFunction != null)
					return string.Format("'{0}'", _jsFunction);
				else
					return "undefined";
			}
		}


		/// <summary>
		/// The library takes precedence over inline code. Inline code also sets _jsFunction, so
		/// configJs returns the generated name only after this has run.
		/// </summary>
		public void RegisterJs()
		{
			if (_jsLib != null)
			{
				var lib = new JsSimpleLibrary(_jsLib);
				lib.alterVerse = false;
				lib.Register();
			}
			else
				if (_jsCode != null && _fieldName != null)
				{
					// For field "Body" this registers BetJs.Jelly.Tiny.GetConfigBody = function()
					// { var cfg = { ... }; return cfg; }.
					_jsFunction = "BetJs.Jelly.Tiny.GetConfig" + _fieldName;
					string script = String.Concat(
												_jsFunction,
												" = ",
												"function() { ",
												"\tvar cfg = { ", _jsCode, " }; ",
												"return cfg; ",
												"}"
					);
					JsUtils.RegisterJs(script);
				}
		}

		protected TinyConfig(string fieldName)
		{
			this._fieldName = fieldName;
		}

		/// <summary>
		/// Vrati instanci <see cref="TinyConfig"/> pro dany <paramref name="typeName"/> a <paramref name="fieldName"/>. 
		///  Pokud  je explicitni konfigurace nedostupna, bude pouzit default
		///  z <see cref="AddInsConfig"/>
		/// </summary>
		/// <param name="typeName"></param>
		/// <param name="fieldName"></param>
		/// <returns></returns>
		public static TinyConfig GetForField(string typeName, string fieldName)
		{
			TinyConfig tc = GetDefault(fieldName);
			// x is dereferenced below, so the type must have a matching TinyText element.
			System.Xml.XmlElement x = (System.Xml.XmlElement)SiteConfig.Current.GetNode("/Types/Type[@name=\"{0}\"]/TinyText[@name=\"{1}\"]", typeName, fieldName);
			// An empty attribute keeps the default, one value names a config, two values give a
			// library path and a function; any other count also keeps the default.
			string[] alpar = Strings.SplitAndTrim(XmlUtils.Attribute(x, "tinyConfig"), ",");

			// Pokud neni konfigurace zadana, zustava default
			if (alpar.Length != 1 || alpar[0] != "")
			{
				// ma to pojmenovanou konfiguraci
				if (alpar.Length == 1 && alpar[0] != "")
				{
					tc = GetByName(fieldName, alpar[0]);
				}
				// Ma to explicitne zadanou konfiguraci
				else if (alpar.Length == 2)
				{
					string s = alpar[0].Replace("\\", "/");
					// Normalizes to a single leading slash with forward slashes: "css\a.css"
					// becomes "/css/a.css".
					s = "/" + Strings.RemovePrefix(s, "/", Case.Senzitive);

					tc._jsLib = Glob.AppPath + s;
					tc._jsFunction = alpar[1];
				}
			}

			// Nastav styl v pripade ze je zadan. Styl zkopiruj bez ohledu na to, jestli je zadany
			//  konfigurace libovolna, konkretni nebo defaultni. 
			if (x.HasAttribute("tinyStyle"))
			{
				string ss = XmlUtils.Attribute(x, "tinyStyle");
				if (ss != "")
				{
					string s = ss.Replace("\\", "/");
					s = "/" + Strings.RemovePrefix(s, "/", Case.Senzitive);
					tc._cssFile = Glob.AppPath + s;
				}
				else
				{
					tc._cssFile = null;
				}
			}
			return tc;
		}

		/// <summary>
		/// Nacte konfiguraci v pripade, ze muze pracovat s default konfiguraci
		/// </summary>
		/// <param name="fieldName"></param>
		/// <returns></returns>
		protected static TinyConfig GetDefault(string fieldName)
		{
			// je tu explicitni default
			System.Xml.XmlElement x = (System.Xml.XmlElement)AddInsConfig.Current.GetNode("/TinyConfig[@isDefault=\"true\"]");
			if (x == null)
			{
				System.Xml.XmlNodeList xl = AddInsConfig.Current.GetNodes("/TinyConfig");
				// Without an explicit default, a lone TinyConfig acts as default unless it says
				// isDefault="false". Several configs without a flag give an empty config.
				if (xl.Count == 1 && Conv.ToBool(XmlUtils.Attribute(xl[0], "isDefault"), true))
					x = (System.Xml.XmlElement)xl[0];
			}

			return Parse(fieldName, x);
		}

		/// <summary>
		/// Nacte konkretni konfiguraci z AddinConfig podle jmena
		/// </summary>
		/// <param name="fieldName"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		protected static TinyConfig GetByName(string fieldName, string name)
		{
			System.Xml.XmlElement x = (System.Xml.XmlElement)AddInsConfig.Current.GetNode("/TinyConfig[@name=\"{0}\"]", name);
			return Parse(fieldName, x);
		}


		/// <summary>
		/// Naparsuje konfiguraci 
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		protected static TinyConfig Parse(string fieldName, System.Xml.XmlElement x)
		{
			// Nevetevil se nic
			TinyConfig result = new TinyConfig(fieldName);
			if (x == null)
				return result;

			// Zkus se rozeber atribut config
			string[] alpar = Strings.SplitAndTrim(XmlUtils.Attribute(x, "config"), ",");
			// konfigurace je javascriptem - musi byt pojmenovana
			if (alpar.Length == 1 && alpar[0] == "")
			{
				string s = Conv.ToStringN(x.InnerText).Trim();
				if (s != "")
					result._jsCode = s;
			}
			// je to libka
			else if (alpar.Length == 2)
			{
				string s = alpar[0].Replace("\\", "/");
				s = "/" + Strings.RemovePrefix(s, "/", Case.Senzitive);

				result._jsLib = Glob.AppPath + s;
				result._jsFunction = alpar[1];
			}

			// Je tu dalsi informace o stylu
			string ss = XmlUtils.Attribute(x, "style");
			if (ss != "")
			{
				string s = ss.Replace("\\", "/");
				s = "/" + Strings.RemovePrefix(s, "/", Case.Senzitive);

				result._cssFile = Glob.AppPath + s;
			}

			return result;
		}
	}
	internal class SearchFieldsDbUtils
	{
		public static void EnsureSearchFields(Tran tran)
		{
		}
	}
	/// <summary>
	/// je to co ziskame po spusteni <see cref="UrlRewriteModule.RewriteUrl()"/>
	/// </summary>
	public class RewriteInfo
	{
		public Url url { get; set; }

		public Language lang { get; set; }

		public UserInfo userInfo { get; set; }

		protected VarsInfo _variables;

		public VarsInfo variables
		{
			get { return _variables; }
		}

		protected ArgsInfo _args;

		public ArgsInfo args
		{
			get { return _args; }
		}

		protected System.Collections.Generic.List<string> _alOutputCacheKey;

		public void AddOutputCacheKey(string s)
		{
			// Returns null until a part is added; parts are joined with "-", so ["a", "b"] gives
			// "a-b".
			if (_alOutputCacheKey == null)
				_alOutputCacheKey = new System.Collections.Generic.List<string>();
			_alOutputCacheKey.Add(s);
		}

		public string GetOutputCacheKey()
		{
			if (_alOutputCacheKey == null)
				return null;
			string result = Strings.Join("-", _alOutputCacheKey.ToArray());
			return result;
		}

		public RewriteInfo(Url url)
		{
			lang = LangUtils.GetRequestedLang(url.langDir);
			this.url = new Url(url);
			_variables = new VarsInfo();
			_args = new ArgsInfo();
		}

		public class VarsInfo : System.Collections.Generic.IEnumerable<Variable>
		{
			protected System.Collections.Generic.List<Variable> _vars;

			public int Count
			{
				get { return _vars.Count; }
			}

			public Variable this[int idx]
			{
				get { return _vars[idx]; }
				set
				{
					// Assigning past the end pads with nulls, so setting [2] on an empty list
					// gives [null, null, v]. Reading past Count still throws.
					ArrList.IncreaseLength(_vars, idx + 1, (Variable)null);
					_vars[idx] = value;
				}
			}

			public VarsInfo()
			{
				_vars = new System.Collections.Generic.List<Variable>();
			}

			#region IEnumerable Members

			public System.Collections.Generic.IEnumerator<Variable> GetEnumerator()
			{
				return _vars.GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return _vars.GetEnumerator();
			}

			#endregion
		}

		public class ArgsInfo : System.Collections.Generic.IEnumerable<string>
		{
			protected System.Collections.Generic.List<string> _args;

			public int Count
			{
				get { return _args.Count; }
			}

			public string this[int idx]
			{
				get
				{
					return _args[idx];
				}
				set
				{
					ArrList.IncreaseLength(_args, idx + 1, (string)null);
					_args[idx] = value;
				}
			}

			public ArgsInfo()
			{
				_args = new System.Collections.Generic.List<string>();
			}
			#region IEnumerable Members

			public System.Collections.Generic.IEnumerator<string> GetEnumerator()
			{
				return _args.GetEnumerator();
			}


			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return _args.GetEnumerator();
			}

			#endregion
		}
	}
	/// <summary>
	/// Spravuje sestavani URL pro debug rewrite modul.
	/// </summary>
	public class DebugUrlRewriteModule : UrlRewriteModule
	{
		/// <summary>
		/// Pouzijeme sami sebe.
		/// </summary>
		/// <returns></returns>
		protected override UrlRewriteModule GetCurrentModule()
		{
			return this;
		}

		protected virtual int MAX_VARS { get { return 4; } }

		/// <summary>
		/// Sestavi <see cref="Url"/> pro debug rewrite modul. Zkopiruje zakladni parametry z <paramref name="siteUrl"/> a pridat 
		///  vsechny aktualne dostupne <paramref name="vars"/>. 
		/// </summary>
		/// <param name="lang"></param>
		/// <param name="siteUrl"></param>
		/// <param name="vars"></param>
		/// <returns></returns>
		protected override Url MakeUrl(Language lang, Url siteUrl, Variable[] vars)
		{
			Url url = new Url(siteUrl);
			url.CopyServerPart(Glob.CurrentRequest.originalUrl);

			if (vars != null)
			{
				for (int i = 0; i < vars.Length && i < MAX_VARS; i++)
				{
					Variable v = vars[i];
					if (v == null)
						continue;
					if (v.id == -1)
						continue;
					// Slot i maps to "r" for i = 0 and to "r{i+1}" after that: r, r2, r3, r4. A
					// skipped variable keeps its slot number.
					string sName = i == 0 ? "r" : String.Format("r{0}", i + 1);
					url.query[sName] = PathUtils.JoinVF(v.parentColName, VarIdUtils.CodeInt(v.id));
				}
			}
			return url;
		}

		protected override RewriteInfo ParseUrl(Url url)
		{
			RewriteInfo ri = new RewriteInfo(url);

			for (int i = 0; i < MAX_VARS; i++)
			{
				string sName = i == 0 ? "r" : String.Format("r{0}", i + 1);
				if (url.query[sName] != null)
				{
					ri.args[i] = url.query[sName];
					string[] segments = PathUtils.SplitVF(url.query[sName]);
					// The second segment of the parentColName/code pair carries the encoded id.
					int varId = VarIdUtils.DecodeInt(segments[1]);
					if (varId > -1)
					{
						// A missing variable is stored as null, while args keeps the raw text.
						Variable v = Variable.GetById(varId, NotFoundMode.Null);
						ri.variables[i] = v;
					}
				}
			}
			return ri;
		}
	}
	/// <summary>
	/// Umi z urlek vytahnout URL zacinajici na /page/XX.aspx?r=YYY pricemz YYY neni vubec treba a pracovat s tim jako s bezneym URL pouze se jine
	///  konstruuje.
	/// </summary>
	public class PageUrlRewriteModule : UrlRewriteModule
	{
		/// <summary>
		/// jako aktualni modul ulordujeme sami sebe.
		/// </summary>
		/// <returns></returns>
		protected override UrlRewriteModule GetCurrentModule()
		{
			return this;
		}

		protected virtual int MAX_VARS { get { return 4; } }

		protected override Url MakeUrl(Language lang, Url siteUrl, Variable[] vars)
		{
			Url result = new Url(siteUrl);
			result.CopyServerPart(Glob.CurrentRequest.originalUrl);

			if (!result.isAbsolutePath)
			{
				// Aktualni url
				Url aktualniUrl = Glob.CurrentRequest.url.GetTranslation(Glob.CurrentRequest.Lang);

				result = result.Absolutize(aktualniUrl);
			}

			// Vsechny promenne vlozi do URL
			if (vars != null)
			{
				for (int i = 0; i < vars.Length && i < MAX_VARS; i++)
				{
					Variable v = vars[i];
					if (v == null)
						continue;
					if (v.id == -1)
						continue;
					// With an extension the first variable goes into the path, for example
					// /page/x.aspx becomes /page/x/<code>.aspx; without one it falls back to the
					// "r" query value.
					if (i == 0 && result.extension != "")
						result.pathWithoutApp = result.pathWithoutApp.Replace(result.extension, "/" + VarIdUtils.CodeInt(v.id) + result.extension);
					else
					{
						string varName = i == 0 ? "r" : String.Format("r{0}", i + 1);
						result.query[varName] = VarIdUtils.CodeInt(v.id);
					}
				}
			}

			return result;
		}

		protected static System.Text.RegularExpressions.Regex reB = new System.Text.RegularExpressions.Regex(
				String.Format(@"^(?<varID>{0})$", VarIdUtils.regexMask),
				System.Text.RegularExpressions.RegexOptions.Compiled);


		protected override RewriteInfo ParseUrl(Url url)
		{
			// Url je ve tvaru /page/xxx.aspx?r=yyy

			RewriteInfo ri = new RewriteInfo(url);

			Variable aktualni = null;
			// Kolik promennych jiz z URL vytahnul
			int pr = 0;

			// Zkus uri /10145.aspx
			System.Text.RegularExpressions.Match match = reB.Match(url.fileNameWithoutExtension);
			// A file name made only of a 6-character code carries the first variable, so the query
			// loop below starts at index 1 and ignores "r".
			if (match.Groups["varID"].Value != "")
			{
				ri.args[0] = match.Groups["varID"].Value;
				int varId = VarIdUtils.DecodeInt(match.Groups["varID"].Value);
				if (varId > -1)
				{
					aktualni = Variable.GetById(varId, NotFoundMode.Null);
					ri.variables[0] = aktualni;
				}
				pr = 1;
			}

			if (pr == 1)
			{
				// Pokud url zacina xxx.aspx, podrezeme to
				Url susUrl = new Url(url);
				// Removes the code segment, for example /page/x/7abcde.aspx becomes /page/x.aspx,
				// so the rewritten URL points at the page itself.
				susUrl.pathWithoutApp = Strings.RemoveSuffix(susUrl.pathWithoutApp, "/" + susUrl.fileName, Case.Insenzitive) + susUrl.extension;
				ri.url = susUrl;
			}

			for (int i = pr; i < MAX_VARS; i++)
			{
				string varName = i == 0 ? "r" : String.Format("r{0}", i + 1);
				string varValue = url.query[varName];

				if (varValue != null)
				{
					ri.args[i] = varValue;
					int varId = VarIdUtils.DecodeInt(varValue);

					if (varId > -1)
					{
						Variable aktV = Variable.GetById(varId, NotFoundMode.Null);
						ri.variables[i] = aktV;
					}
				}
			}

			return ri;
		}
	}
	public class SimpleUrlRewriteModule : UrlRewriteModule
	{
		protected override UrlRewriteModule GetCurrentModule()
		{
			return this;
		}

		protected virtual int MAX_VARS { get { return 4; } }

		protected override Url MakeUrl(Language lang, Url siteUrl, Variable[] vars)
		{
			Url result = new Url(siteUrl);
			result.CopyServerPart(Glob.CurrentRequest.originalUrl);

			if (!result.isAbsolutePath)
			{
				// Aktualni url
				Url aktualniUrl;

				// Before the rewrite finishes, only the original URL is available as a base for
				// relative links.
				if (Glob.CurrentRequest is BeforeRewriteRequestInfo)
				{
					// pokud jsme pred dovrseni rewritu, pouzijeme originalni url abychom
					//na nej mohli navazat. 
					aktualniUrl = Glob.CurrentRequest.originalUrl;
				}
				else
				{
					//jinak pouzijeme, dovrseny url co prisel z prohlizece. 
					aktualniUrl = Glob.CurrentRequest.url.GetTranslation(Glob.CurrentRequest.Lang);
				}

				result = result.Absolutize(aktualniUrl);
			}

			string newPath = PageSlugUtils.RewriteToSlugs(result.pathWithoutApp);
			result.pathWithoutApp = newPath;

			// Vsechny promenne vlozi do URL
			if (vars != null)
			{
				for (int i = 0; i < vars.Length && i < MAX_VARS; i++)
				{
					Variable v = vars[i];
					if (v == null)
						continue;
					if (v.id == -1)
						continue;
					if (i == 0)
					{
						string urlSeq = UrlRewriteUtils.GetUrlSequence(lang, v);
						urlSeq = UrlRewriteUtils.ShortenUrl(urlSeq);
						// No slug sequence, or no extension to anchor it, means the id travels in
						// the "r" query value.
						if (urlSeq == null || String.IsNullOrEmpty(result.extension))
						{
							result.query["r"] = VarIdUtils.CodeInt(v.id);
							continue;
						}
						if (urlSeq == "")
						{
							result.pathWithoutApp = result.pathWithoutApp.Replace(result.extension, "/" + VarIdUtils.CodeInt(v.id) + result.extension);
						}
						else
						{
							// Produces /<slug>-<code>.ext, which reA recognises when parsing.
							string fileName = urlSeq + "-" + VarIdUtils.CodeInt(v.id);
							result.pathWithoutApp = result.pathWithoutApp.Replace(result.extension, "/" + fileName + result.extension);
						}
					}
					else
					{
						string varName = String.Format("r{0}", i + 1);
					    result.query[varName] = VarIdUtils.CodeInt(v.id);
					}
				}
			}

			return result;
		}


		/// <summary>
		/// The greedy prefix matches up to the last hyphen, so slugs may contain hyphens of their
		/// own.
		/// </summary>
		protected static System.Text.RegularExpressions.Regex reA = new System.Text.RegularExpressions.Regex(
				String.Format(@"^.+-(?<varID>{0})$", VarIdUtils.regexMask),
				System.Text.RegularExpressions.RegexOptions.Compiled);


		protected static System.Text.RegularExpressions.Regex reB = new System.Text.RegularExpressions.Regex(
				String.Format(@"^(?<varID>{0})$", VarIdUtils.regexMask),
				System.Text.RegularExpressions.RegexOptions.Compiled);



		protected override RewriteInfo ParseUrl(Url url)
		{
			RewriteInfo ri = new RewriteInfo(url);

			Variable aktualni = null;
			int varId = -1;
			// Kolik promennych jiz z URL vytahnul
			int pr = 0;

			if (url.extension != "")
			{
				// Zkus uri /slug-text-10145.aspx nebo /10145.aspx
				System.Text.RegularExpressions.Match match = reA.Match(url.fileNameWithoutExtension);
				if (!match.Success)
				{
					match = reB.Match(url.fileNameWithoutExtension);
				}
				// pr becomes 1 even when decoding fails, so an unreadable code still blocks "r"
				// from the query.
				if (match.Groups["varID"].Value != "")
				{
					ri.args[0] = match.Groups["varID"].Value;
					varId = VarIdUtils.DecodeInt(match.Groups["varID"].Value);
					pr = 1;
				}
			}

			if (varId > -1)
			{
				aktualni = Variable.GetById(varId, NotFoundMode.Null);
				ri.variables[0] = aktualni;
			}

			if (pr == 1)
			{
				// Pokud url zacina xxx.aspx, podrezeme to
			    Url susUrl = new Url(url);
				string path = Strings.RemoveSuffix(susUrl.pathWithoutApp, "/" + susUrl.fileName, Case.Insenzitive);
				if (path == "")
				{
                    // A file at the root leaves nothing to strip; the whole parse starts over with
                    // the URL as given, without variables and without an output cache key.
                    return new RewriteInfo(url);
				}

				susUrl.pathWithoutApp = path + susUrl.extension;
				ri.url = susUrl;
			}

			for (int i = pr; i < MAX_VARS; i++)
			{
				string varName = i == 0 ? "r" : String.Format("r{0}", i + 1);
				string varValue = url.query[varName];
				if (varValue != null)
				{
					ri.args[i] = varValue;
					int varId2 = VarIdUtils.DecodeInt(varValue);
					if (varId2 > -1)
					{
						Variable aktV = Variable.GetById(varId2, NotFoundMode.Null);
						ri.variables[i] = aktV;
					}
				}
			}

			// Reverses RewriteToSlugs from MakeUrl, so pages resolve by their original path.
			string path2 = PageSlugUtils.RewriteToOriginal(ri.url.pathWithoutApp);
			ri.url.pathWithoutApp = path2;

			// The full URL is the cache key, so every variant of query and slug gets its own
			// cached output.
			ri.AddOutputCacheKey(url.fullUrlWithoutAnchor);

			return ri;
		}
	}

	/// <summary>
	/// Porovnava Variables v kolekci pro urceni jejich vhodneho poradi.
	/// </summary>
	public class CollectionComparer2 : System.Collections.Generic.IComparer<int>
	{
		protected Collection source;
		protected Language lang;
		protected Order order;
		/// <summary>
		/// Vytvori novou instanci <see cref="CollectionComparer2"/> slouzici k porovnani promennych v kolekci
		/// </summary>
		/// <param name="sourceCol"></param>
		/// <param name="lang"></param>
		/// <param name="order"></param>
		public CollectionComparer2(Collection sourceCol, Language lang, Order order)
		{
			this.source = sourceCol;
			this.lang = lang;
			this.order = order;
		}

		protected CollectionComparer2()
		{
		}
		#region IComparer<int> Members

		public virtual int Compare(int id1, int id2)
		{
			Variable v1 = source.GetById(id1);
			Variable v2 = source.GetById(id2);
			int result = 0;
			for (int i = 0; i < order.Count; i++)
			{
				IField f1 = v1.GetFieldComplex(order[i].fieldName);
				IField f2 = v2.GetFieldComplex(order[i].fieldName);
				result = f1.CompareWith(lang, f2) * (int)order[i].direction;
				if (result != 0)
					break;
			}
			// Ties fall back to the id, so equal rows always come out in the same order.
			if (result == 0)
				result = id1.CompareTo(id2);
			return result;
		}

		#endregion
	}
	/// <summary>
	/// Tyhle Jelly* tridy jsou zajimave, protoze nejsou primo zavisle na <see cref="Bet.AppBase"/>. 
	///  Oznaceni Jelly muze zavadejici, protoze tyhle tridy mohou byt pouzity i mimo Jelly framework. 
	/// </summary>
	public class UrlSegments
	{
		public string path { get; protected set; }
		public string anchor { get; protected set; }
		public System.Collections.Specialized.NameValueCollection query { get; protected set; }

		protected UrlSegments() { }

		[HasTest("T1")]
		public static UrlSegments ParseUrl(string href)
		{
			if (href == null)
				throw new ArgumentNullException("href");

			UrlSegments result = new UrlSegments();

			int pozAnchor = href.IndexOf('#');
			int pozQuery = href.IndexOf('?');

			if (pozAnchor == -1 && pozQuery == -1)
			{
				result.path = href;
				result.anchor = null;
				result.query = null;
				return result;
			}


			// When '?' is missing, pozAnchor is greater than -1; when '#' is missing, pozQuery is.
			// Either way the other branch is taken. "a#b?c=1" gives path "a", anchor "b", query
			// c=1.
			if (pozAnchor < pozQuery)
			{
				if (pozAnchor != -1)
				{
					result.path = href.Substring(0, pozAnchor);
					result.anchor = System.Web.HttpUtility.UrlDecode(href.Substring(pozAnchor + 1, pozQuery - pozAnchor - 1));
					result.query = System.Web.HttpUtility.ParseQueryString(href.Substring(pozQuery + 1));
				}
				else
				{
					result.path = href.Substring(0, pozQuery);
					result.anchor = null;
					result.query = System.Web.HttpUtility.ParseQueryString(href.Substring(pozQuery + 1));
				}
			}
			else if (pozQuery < pozAnchor)
			{
				if (pozQuery != -1)
				{
					result.path = href.Substring(0, pozQuery);
					result.anchor = System.Web.HttpUtility.UrlDecode(href.Substring(pozAnchor + 1));
					result.query = System.Web.HttpUtility.ParseQueryString(href.Substring(pozQuery + 1, pozAnchor - pozQuery - 1));
				}
				else
				{
					result.path = href.Substring(0, pozAnchor);
					result.anchor = System.Web.HttpUtility.UrlDecode(href.Substring(pozAnchor + 1));
					result.query = null;
				}
			}
			return result;
		}
	}
	public class TextFactory : Bet.AppBase.ITextsFactory
	{
		#region ITextsFactory Members

		string AppBase.ITextsFactory.Get(string xPath)
		{
			return TextUtils.GetText(Glob.Lang, xPath);
		}

		/// <summary>
		/// count is not used; every variant returns the same text for the current language.
		/// </summary>
		string AppBase.ITextsFactory.Get(string xPath, int count)
		{
			return TextUtils.GetText(Glob.Lang, xPath);
		}

		string AppBase.ITextsFactory.GetOpt(string xPath)
		{
			return TextUtils.GetText(Glob.Lang, xPath);
		}

		string AppBase.ITextsFactory.GetOpt(string xPath, int count)
		{
			return TextUtils.GetText(Glob.Lang, xPath);
		}

		#endregion
	}
}
