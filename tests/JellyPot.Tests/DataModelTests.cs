/*
 * Exercises the CMS data model on the sample site. Each test creates variables, collections, users
 * or preferences, reloads them from the data files, and checks how paths, fields, languages,
 * rights, formatting, caching and page utilities behave. Most tests call Start first, which waits
 * for pending timed saves and starts the site again. Tests that write data then call Fresh, so
 * later reads come from the written files rather than from caches. Add, Val and Titles wrap the
 * collection, path and field calls. Dispose waits for pending saves, so a late timed write cannot
 * land in the next test's data.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Xml;
using Bet.AppBase;
using Bet.JellyPot;
using Bet.JellyPot.Admin;
using GalviRen;
using Xunit;
using Glob = Bet.JellyPot.Glob;
using PathUtils = Bet.JellyPot.PathUtils;
using XmlUtils = GalviRen.XmlUtils;

namespace JellyPot.Tests
{
	/// <summary>
	/// The CMS data model (C4–C11, C23) behind the licence check, over the sample site's site.config.
	/// </summary>
	public class DataModelTests : IDisposable
	{
		/// <summary>
		/// Val and Titles read in Cs unless a language is passed.
		/// </summary>
		static readonly Language Cs = new Language("cs"), En = new Language("en");

		/// <summary>
		/// Reads the raw persisted file, so tests can check what was written to disk; for example,
		/// DataFile("xmlVars") reads upItems/data/xmlVars.data.config under the app folder.
		/// </summary>
		static string DataFile(string name) { return File.ReadAllText(Path.Combine(Cms.AppDir, "upItems", "data", name + ".data.config")); }

		// DbXUtils writes the data files from a timer: wait for it (also before a new start, as the timer writes where Glob points).
		static void WaitForSave()
		{
			foreach (string f in new[] { "lazyVars", "lazyUsers" })
			{
				// Reads the private static lazy fields of DbXUtils by reflection, and reading
				// Value creates the file info if needed.
				var fi = ((Lazy<IADataFileInfo>)typeof(DbXUtils).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Value;
				// Polls every 50 ms, at most 100 times (about five seconds), while a save timer is
				// pending; after that it carries on without failing.
				for (int i = 0; i < 100 && fi.timer != null; i++)
					System.Threading.Thread.Sleep(50);
			}
		}

		// The data files written, every cache forgotten, a new request: what is read next comes from the files.
		static HttpContext Fresh(params string[] headers)
		{
			// Waiting comes before clearing the cache, so the next reads load data that has
			// already been written.
			WaitForSave();
			CacheManager.ClearCache();
			// Returns the new request's context, so callers can read cookies set on its response.
			return Cms.Request("default.aspx", "", null, headers);
		}

		/// <summary>
		/// The optional edit callback receives the site folder before start (see the pagemap.config
		/// edit below). The request that follows sets up the current context and Glob.
		/// </summary>
		static void Start(Action<string> edit = null)
		{
			WaitForSave();
			Cms.Start(edit);
			Cms.Request();
		}

		public void Dispose() { WaitForSave(); }

		/// <summary>
		/// Gives the coded id form used inside path brackets, as in "news(" + S(n) + ")".
		/// </summary>
		static string S(int id) { return VarIdUtils.CodeInt(id); }

		/// <summary>
		/// Resolves a full variable path down to one field and reads its value, in Cs by default.
		/// </summary>
		static string Val(string path, Language? lang = null) { return Variable.GetVarField(path).Value(lang ?? Cs); }

		/// <summary>
		/// Joins one field's Cs value for each item with commas; an empty value still adds its
		/// comma, so "C,B," means the third item has an empty title.
		/// </summary>
		static string Titles(IEnumerable col, string field = "title") { return string.Join(",", col.Cast<Variable>().Select(v => v.GetField(field).Value(Cs))); }

		/// <summary>
		/// fieldValues alternates field name and value, so it needs an even length. treeParent 0
		/// adds the item at the top level, and the returned value is the new item's id.
		/// </summary>
		static int Add(string col, Language lang, int treeParent, params string[] fieldValues)
		{
			Collection c = Collection.Get(lang, col);
			Variable v = c.GetEmptyVariable(lang);
			for (int i = 0; i < fieldValues.Length; i += 2)
				v.SetFieldValue(lang, fieldValues[i], fieldValues[i + 1]);
			return c.Add(v, treeParent);
		}

		/// <summary>
		/// Starts from Rights.None and sets the three flags, so any other member of Rights keeps
		/// its None value.
		/// </summary>
		static Rights MakeRights(bool editor, bool admin, bool sysAdmin)
		{
			Rights r = Rights.None;
			r.isEditor = editor; r.isAdmin = admin; r.isSysAdmin = sysAdmin;
			return r;
		}

		/// <summary>
		/// Six characters in this fixed group order: anybody, user, editor, admin, sysAdmin,
		/// nobody. Each is 1 if HaveRights allows that group with no deny groups, so an anonymous
		/// user gives "100000".
		/// </summary>
		static string Can(UserInfo u)
		{
			return string.Concat(new[] { "anybody", "user", "editor", "admin", "sysAdmin", "nobody" }.Select(g => u.HaveRights(g, null) ? "1" : "0"));
		}

		[Fact]
		public void C4_Variables_SaveFreshLoadEditImportDelete()
		{
			Start();
			Variable home = Variable.Get("home");
			// A root variable that has never been saved has an id of 0 or less.
			Assert.True(home.id <= 0);
			home.SetFieldValue(Cs, "title", "Vítejte");
			home.Save();
			Fresh();
			Assert.Contains("<Variable name=\"home\"", DataFile("xmlVars"));
			home = Variable.Get("home");
			int id = home.id;
			Assert.Equal("Vítejte", home.GetField("title").Value(Cs));
			home.SetFieldValue(Cs, "title", "Ahoj");
			home.Save();
			Fresh();
			home = Variable.Get("home");
			Assert.Equal(id, home.id);
			// Looks the variable up by its coded id and must find the same saved title.
			Assert.Equal("Ahoj", Variable.GetById(home.sid).GetField("title").Value(Cs));
			// A root variable defined by site.config cannot be deleted.
			Assert.ThrowsAny<Exception>(() => home.Delete());

			int n = Add("news", Cs, 0, "title", "Zpráva");
			// Adds a comment into the nested collection of the news item, addressed by path.
			Add("news(" + S(n) + ").comments", Cs, 0, "text", "Komentář");
			// The bare element only carries the created and changed attributes that ParseForImport
			// reads.
			XmlElement times = new XmlDocument().CreateElement("Variable");
			times.SetAttribute("created", XmlUtils.FormatCzDateTime(new DateTime(2020, 2, 1, 10, 0, 0)));
			times.SetAttribute("changed", XmlUtils.FormatCzDateTime(new DateTime(2021, 3, 4, 5, 6, 7)));
			Collection news = Collection.Get(Cs, "news");
			Variable imported = news.GetEmptyVariable(Cs);
			imported.SetFieldValue(Cs, "title", "Dovoz");
			// Import keeps the caller's id, 12345, instead of assigning a new one, and returns it.
			Assert.Equal(12345, news.Import(imported, 12345, TimeCreatedChanged.ParseForImport(times)));
			Fresh();
			Assert.Equal("Zpráva", Variable.Get("news(" + S(n) + ")").GetField("title").Value(Cs));
			Assert.Equal("Komentář", Collection.Get(Cs, "news(" + S(n) + ").comments")[0].GetField("text").Value(Cs));
			imported = Variable.GetById(12345);
			Assert.Equal(new DateTime(2020, 2, 1, 10, 0, 0), imported.timeCreated);
			Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7), imported.timeChanged);

			// Deleting the news item also removes its nested comments, so xmlVars no longer
			// mentions them, and only the imported item remains.
			Collection.Get(Cs, "news").Delete(n);
			Fresh();
			Assert.Null(Variable.GetById(n, NotFoundMode.ReturnNull));
			Assert.DoesNotContain("comments", DataFile("xmlVars"));
			Assert.Equal(1, Collection.Get(Cs, "news").Count);
		}

		[Fact]
		public void C4_IdCoding_RoundTrip()
		{
			// Anchored at both ends, so the whole coded id must match the mask.
			var mask = new System.Text.RegularExpressions.Regex("^" + VarIdUtils.regexMask + "$");
			// Covers the smallest id and the largest id that CodeInt accepts; 0 and one past the
			// largest throw below.
			foreach (int id in new[] { 1, 61, 62, 12345, 916132831 })
			{
				string sid = VarIdUtils.CodeInt(id);
				Assert.Matches(mask, sid);
				Assert.Equal(id, VarIdUtils.DecodeInt(sid));
				// Converting to dotted form and back must restore the bracketed path unchanged.
				Assert.Equal("news(" + sid + ").title", PathUtils.PrelozNaZavorky(PathUtils.PrelozNaTecky("news(" + sid + ").title")));
			}
			// Strings that do not decode give -1 rather than an exception.
			Assert.Equal(-1, VarIdUtils.DecodeInt("zzzzzz"));
			Assert.Equal(-1, VarIdUtils.DecodeInt("7[]^_`"));
			Assert.DoesNotMatch(mask, "7[]^_`");
			Assert.Throws<ArgumentException>(() => VarIdUtils.CodeInt(0));
			Assert.Throws<ArgumentException>(() => VarIdUtils.CodeInt(916132832));
		}

		[Fact]
		public void UnknownNames_ThrowCmsVariableNameException()
		{
			Start();
			Assert.Throws<CmsVariableNameException>(() => Variable.Get("nothing"));
			Assert.Throws<CmsVariableNameException>(() => Variable.Get("home").GetField("nothing"));
			// With ReturnNull an unknown field gives a field object of the empty type, not null.
			Assert.True(Variable.Get("home").GetField("nothing", NotFoundMode.ReturnNull).Type.isEmptyType);
			Assert.Throws<CmsVariableNameException>(() => Collection.Get(Cs, "nothing"));
			Assert.Throws<CmsVariableNameException>(() => Val("news[0].nothing.title"));
			Assert.Throws<CmsVariableNameException>(() => Val("jelly.nothing"));
			// Setting an unknown field throws CmsArgumentException, not the name exception that
			// reading throws.
			Assert.Throws<CmsArgumentException>(() => Variable.Get("home").SetFieldValue(Cs, "nothing", "x"));
			// A well-formed coded id that names no stored variable throws a not-found exception.
			Assert.Throws<CmsVariableNotFoundException>(() => Variable.GetById("zzzzzz"));
		}

		[Fact]
		public void C5_Collections_AddSortPageVariableList()
		{
			Start();
			int a = Add("news", Cs, 0, "title", "A", "date", "20240101000000", "views", "5");
			int b = Add("news", Cs, 0, "title", "B", "date", "20240201000000", "views", "9");
			Add("news", Cs, 0, "title", "C", "date", "20240301000000", "views", "5");
			Add("news(" + S(b) + ").comments", Cs, 0, "text", "x");
			Add("news(" + S(b) + ").comments", Cs, 0, "text", "y");
			Fresh();
			Collection news = Collection.Get(Cs, "news");
			// The default order is the reverse of the dates, so C, dated latest, comes first.
			Assert.Equal("C,B,A", Titles(news));
			// b's position in that order is 1.
			Assert.Equal(1, news.IdToIdx(b));
			// GetRange takes a start and a count, so (1, 2) gives B,A.
			Assert.Equal("B,A", Titles(news.GetRange(1, 2)));
			// An index array returns the items in the array's order, not in collection order.
			Assert.Equal("A,C", Titles(news.GetRange(new[] { 2, 0 })));
			// views desc puts B (9) first; A and C tie at 5, and title desc puts C before A.
			news.Sort(Cs, Order.Get("views desc, title desc"));
			Assert.Equal("B,C,A", Titles(news));
			// visibleFor is not accepted as a sort key.
			Assert.Throws<CmsSortException>(() => news.Sort(Cs, Order.Get("visibleFor")));
			Collection comments = Collection.Get(Cs, "news(" + S(b) + ").comments");
			Assert.Equal("x,y", Titles(comments, "text"));
			Assert.Equal("x,y", Titles(Variable.GetById(b).GetCollection(Cs, "comments"), "text"));
			// Nested items get orderField values in steps of 256 in insertion order: 256, then
			// 512.
			Assert.Equal("256,512", Titles(comments, "orderField"));

			// Sorting the list reorders only the list's own copy of the items.
			VariableList vl = new VariableList();
			vl.Add(Collection.Get(Cs, "news"));
			vl.Sort(Cs, Order.Get("title"));
			Assert.Equal("A,B,C", Titles(vl));
			// GetRangePC(1, 1) gives one item starting at index 1, which is B.
			Assert.Equal("B", Titles((VariableList)vl.GetRangePC(1, 1)));

			// The delete is visible at once, without Fresh.
			Collection.Get(Cs, "news").Delete(a);
			Assert.Equal("C,B", Titles(Collection.Get(Cs, "news")));
			news = Collection.Get(Cs, "news");
			// The empty item is added last, and its empty title shows as the trailing comma.
			news.Add(news.GetEmptyVariable(Cs));
			Assert.Equal("C,B,", Titles(news));
		}

		[Fact]
		public void TreeCollections_OrderRangesAndDeleteWithChildren()
		{
			Start();
			int m1 = Add("menu", Cs, 0, "title", "M1");
			Add("menu", Cs, 0, "title", "M2");
			int m11 = Add("menu", Cs, m1, "title", "M11");
			Add("menu", Cs, m1, "title", "M12");
			int m111 = Add("menu", Cs, m11, "title", "M111");
			Fresh();
			// The treeParent path resolves from the stored data before GetTree has built the tree.
			Assert.Equal("M11", Val("menu(" + S(m111) + ").treeParent.title")); // before the tree is read
			Collection tree = Collection.GetTree(Cs, "menu");
			// Depth-first order: each parent comes before its children, and siblings keep
			// insertion order.
			Assert.Equal("M1,M11,M111,M12,M2", Titles(tree));
			// treeLevel counts depth from 0 for top-level items.
			Assert.Equal("0,1,2,1,0", Titles(tree, "treeLevel"));
			// GetTreeCount counts top-level items only: M1 and M2.
			Assert.Equal(2, tree.GetTreeCount());
			// The range is over top-level items, so (1, 1) gives M2 without M1's subtree.
			Assert.Equal("M2", Titles(tree.GetTreeRange(1, 1)));
			// Expanding M1 shows all top-level items plus M1's direct children only; M111 stays
			// hidden.
			Assert.Equal("M1,M11,M12,M2", Titles(tree.GetTreeExpanded(m1)));
			// The subset is the given item with all of its descendants.
			Assert.Equal("M11,M111", Titles(tree.GetTreeSubset(m11)));
			// The range calls above leave the tree and its levels as they were.
			Assert.Equal("0,1,2,1,0", Titles(tree, "treeLevel"));
			tree.SortTree(Cs, Order.Get("title desc"));
			// Siblings are sorted at every level, and each child stays under its parent.
			Assert.Equal("M2,M1,M12,M11,M111", Titles(tree));
			// Deleting M1 also removes its whole subtree, including M111.
			Collection.Get(Cs, "menu").Delete(m1);
			Fresh();
			Assert.Equal("M2", Titles(Collection.GetTree(Cs, "menu")));
			Assert.Null(Variable.GetById(m111, NotFoundMode.ReturnNull));
		}

		[Fact]
		public void C6_EveryFieldFamily_RoundTripsThroughTheFile()
		{
			Start();
			int author = Add("authors", Cs, 0, "name", "Karel");
			int other = Add("news", Cs, 0, "title", "Jiná");
			int fileId = FileDbUtils.Add(0, "doc", PathInfo.GetForFile(null, "/001/a.pdf"), "a.pdf", "Návod");
			int imgId = ImgDbUtils.Add(0, "icon", "p.png", "Obrázek", "");
			// The size is saved at 10x20, and then EditSimpleImg sets alt and 30x40; the later
			// values are the ones read back below.
			ImgDbUtils.SaveSize(imgId, "default", PathInfo.GetForImg(null, "/001/p.png"), 10, 20, true);
			ImgDbUtils.EditSimpleImg(imgId, "Ikona", "http://a.cz/", 30, 40);
			Collection news = Collection.Get(Cs, "news");
			Variable v = news.GetEmptyVariable(Cs);
			// A new empty item gets published set to about now, checked within five minutes.
			Assert.True(v.GetField("published").RealValue(Cs) is DateTime p && (DateTime.Now - p).TotalMinutes < 5);
			// References take coded ids from S, while the file and image fields take plain numeric
			// ids.
			string[] values = {
				"title", "Titulek", "perex", "Text s *důrazem*.", "views", "12", "price", "1234.5", "date", "20240105000000",
				"top", "true", "params", "a  b\nc  d", "code", "X1", "author", S(author), "related", S(other),
				"visibleFor", "members, vip", "doc", fileId.ToString(), "icon", imgId.ToString() };
			for (int i = 0; i < values.Length; i += 2)
				v.SetFieldValue(Cs, values[i], values[i + 1]);
			// Setting extra is rejected, yet reading it below gives an empty string.
			Assert.Throws<CmsArgumentException>(() => v.SetFieldValue(Cs, "extra", "x"));
			int id = news.Add(v);
			Fresh();
			// The file record is stored inline in xmlVars with its original name, alt and path.
			Assert.Contains("<File originalName=\"a.pdf\" alt=\"Návod\" path=\"/001/a.pdf\"", DataFile("xmlVars"));
			v = Variable.GetById(id);
			Func<string, IField> f = name => v.GetField(name);
			Assert.Equal("Titulek", f("title").Value(Cs));
			// Rest markup turns *text* into em and puts a non-breaking space before the emphasised
			// word.
			Assert.Equal("<p>Text s&nbsp;<em>důrazem</em>.</p>", f("perex").FormatedValue(Cs, null));
			Assert.Equal(12, (int?)f("views").RealValue(Cs));
			Assert.Equal(1234.5m, (decimal?)f("price").RealValue(Cs));
			Assert.Equal(new DateTime(2024, 1, 5), f("date").RealValue(Cs));
			Assert.Equal(true, f("top").RealValue(Cs));
			// Lines with two-space-separated columns are rendered as table cells; the second
			// column of the last row is d.
			Assert.Contains("<td class=\"col2\">d</td>", f("params").FormatedValue(Cs, null));
			// kind was never set, so it returns its default value.
			Assert.Equal("article", f("kind").Value(Cs));
			Assert.Equal("", f("extra").Value(Cs));
			Assert.Equal("X1", f("code").Value(Cs));
			// orderField 512 formatted with "0000" gives "0512".
			Assert.Equal("0512", f("orderField").FormatedValue(Cs, "0000"));
			Assert.Equal("Karel", Val("news(" + S(id) + ").author.name"));
			Assert.Equal("Jiná", Titles(v.GetCollection(Cs, "related")));
			Assert.Equal(new[] { "members", "vip" }, (string[])f("visibleFor").RealValue(Cs));
			Assert.Equal("a.pdf", Val("news(" + S(id) + ").doc.originalName"));
			Assert.Equal("Návod", Val("news(" + S(id) + ").doc.alt"));
			Assert.Equal(imgId.ToString(), f("icon").Value(Cs));
			Assert.Equal("p.png|Ikona|30|40", string.Join("|", new[] { "originalName", "alt", "width", "height" }.Select(x => Val("news(" + S(id) + ").icon." + x))));
			// Filtering by a field value returns only the items whose author reference matches.
			Assert.Equal("Titulek", Titles(Collection.Get(Cs, "news", "author", S(author))));
			Assert.Equal("0", Val("news(" + S(id) + ").gallery.count"));
			Assert.Equal("0", Val("news(" + S(id) + ").attachments.count"));
			Assert.Equal("0", Val("news(" + S(id) + ").comments.count"));
			// There are two news items: the one added earlier and this one.
			Assert.Equal("2", Val("news.count"));
			Assert.Equal("sample", Val("jelly.projectName"));
			Assert.Equal("debug", Val("jelly.runMode"));
		}

		[Fact]
		public void C7_Paths_ResolveIndexesRelativesReferencesAndVirtuals()
		{
			Start();
			int author = Add("authors", Cs, 0, "name", "Karel");
			Add("news", Cs, 0, "title", "A", "date", "20240101000000");
			int b = Add("news", Cs, 0, "title", "B", "date", "20240201000000", "author", S(author));
			Add("news", Cs, 0, "title", "C", "date", "20240301000000");
			int c1 = Add("news(" + S(b) + ").comments", Cs, 0, "text", "x");
			Add("news(" + S(b) + ").comments", Cs, 0, "text", "y");
			Fresh();
			string nb = "news(" + S(b) + ")";
			// Square brackets index by position in the default order C,B,A.
			Assert.Equal("C", Val("news[0].title"));
			Assert.Equal("A", Val("news[2].title"));
			Assert.Equal("B", Val(nb + ".title"));
			Assert.Equal("B", Val(nb + ".this.title"));
			// prev and next move through the same order: C comes before B, and A after it.
			Assert.Equal("C", Val(nb + ".prev.title"));
			Assert.Equal("A", Val(nb + ".next.title"));
			Assert.Equal("Karel", Val(nb + ".author.name"));
			Assert.Equal("Karel", Val("news[1].author.name"));
			Assert.Equal("y", Val(nb + ".comments[1].text"));
			// parent climbs from a comment to the news item that owns it.
			Assert.Equal("B", Val(nb + ".comments(" + S(c1) + ").parent.title"));
			Assert.Equal("y", Val(nb + ".comments(" + S(c1) + ").next.text"));
			Assert.Equal("2", Val(nb + ".comments.count"));
			Assert.Equal("3", Val("news.count"));
			// varName gives the dotted form, without brackets.
			Assert.Equal("news." + S(b), Val(nb + ".varName"));
			Assert.Equal("Karel", Variable.Get(nb).GetFieldComplex("author.name").Value(Cs));
			Assert.Equal("cs", Val("jelly.lang"));
			Assert.Equal("/default.aspx", Val("jelly.url"));

			VarPath vp = VarPath.ParseVariableName(nb + ".comments[1]");
			// The first part is indexed by id, the second by position.
			Assert.Equal("ID,Index", string.Join(",", Enumerable.Range(0, vp.Count).Select(i => vp[i].idxType)));
			Assert.Equal(PathPart.IdxType.None, new PathPart("news").idxType);
			// parentCollection drops the last index; typePath drops every index.
			Assert.Equal(nb + ".comments", vp.parentCollection);
			Assert.Equal("news.comments", vp.typePath);
		}

		[Fact]
		public void C8_Languages_RequestLanguageTextsAndUrls()
		{
			Start();
			Assert.Equal("cs", Glob.Lang.name);
			Assert.Equal("jdi", Texts.Get("AppBase/Go"));
			// The /en/ URL prefix switches the request language and the texts.
			Cms.Request("en/default.aspx");
			Assert.Equal("en", Glob.Lang.name);
			Assert.Equal("go", Texts.Get("AppBase/Go"));
			Assert.Equal("en", Val("jelly.lang", En));
			Assert.Equal("from", TextUtils.GetText(En, "AppBase/Period/From"));
			Assert.Equal("od", TextUtils.GetText(Cs, "AppBase/Period/From"));
			// A missing text gives null, not an empty string.
			Assert.Null(TextUtils.GetText(En, "Nothing/Here"));
			// de is not defined, so the next preferred language, en-US, maps to en.
			Cms.Request("default.aspx", "", null, "Accept-Language: de, en-US;q=0.8");
			Assert.Equal("en", LangUtils.GetClientLang().name);
			// The non-default language gets a /en prefix; the default language, cs, has none.
			Assert.Equal("/en/default.aspx", LangUtils.TranslateUrl("/default.aspx", En));
			Assert.Equal("/a.aspx", LangUtils.TranslateUrl("/en/a.aspx", Cs));
			Assert.Equal("cs", LangUtils.DefaultLang.name);
			Assert.Equal(new[] { "cs", "en" }, LangUtils.GetLanguages().Select(l => l.name));
			Assert.False(LangUtils.isLangDefined("de"));
			Assert.Equal("en-GB", En.cultureInfo.Name);
			Assert.Equal("english", LangUtils.FulltextName(En));
			Assert.Equal("english", LangDefinition.Get(En).fulltextLanguage);
		}

		[Fact]
		public void LanguageDependentValues_FallBackToTheDefaultLanguage()
		{
			Start();
			Variable home = Variable.Get("home");
			home.SetFieldValue(Cs, "title", "Ahoj");
			home.SetFieldValue(En, "body", "Hello");
			home.Save();
			int m = Add("menu", Cs, 0, "title", "Domů");
			Add("links", En, 0, "name", "Link");
			Fresh();
			home = Variable.Get("home");
			// title falls back from En to the Cs value.
			Assert.Equal("Ahoj", home.GetField("title").Value(En));
			// body was set only in En, and Cs gives an empty string rather than the En value.
			Assert.Equal("", home.GetField("body").Value(Cs));
			Assert.Equal("Hello", home.GetField("body").Value(En));
			Assert.Equal("Domů", Val("menu(" + S(m) + ").title", Cs));
			// This menu item was added under Cs, and its title reads empty under En.
			Assert.Equal("", Val("menu(" + S(m) + ").title", En));
			// The links item added in En exists only in the En collection.
			Assert.Equal(1, Collection.Get(En, "links").Count);
			Assert.Equal(0, Collection.Get(Cs, "links").Count);
			// A language not defined for the site is rejected.
			Assert.Throws<CmsArgumentException>(() => home.SetFieldValue(new Language("de"), "title", "Hallo"));
		}

		[Fact]
		public void C9_Users_LoginCookieLogoutAndRights()
		{
			Start();
			int eva = UserDbUtils.AddUser("eva", "heslo", UserAccess.Allowed, MakeRights(true, false, false), new[] { "members" });
			int adam = UserDbUtils.AddUser("adam", "x", UserAccess.Allowed, MakeRights(true, true, false), new string[0]);
			int root = UserDbUtils.AddUser("root", "x", UserAccess.Allowed, MakeRights(true, true, true), new string[0]);
			XmlDocument users = UserDbUtils.GetUsersXDoc();
			// Two users with the same password get different stored pwd values.
			Assert.NotEqual(users.SelectSingleNode("//User[@login='adam']/@pwd").Value, users.SelectSingleNode("//User[@login='root']/@pwd").Value);
			HttpContext c = Fresh();
			Assert.True(Glob.User.isAnonymous);
			// An anonymous user has only the anybody right.
			Assert.Equal("100000", Can(Glob.User));
			Assert.False(LoginUtils.Login("eva", "spatne"));
			// A wrong password fails. The login name matches regardless of case, and a successful
			// login sets the jellyAuth cookie on the Fresh request's response.
			Assert.True(LoginUtils.Login("EVA", "heslo"));
			string cookie = c.Response.Cookies["jellyAuth"].Value;

			// A new request that carries the cookie is authenticated as that user.
			Cms.Request("default.aspx", "", null, "Cookie: jellyAuth=" + cookie);
			Assert.Equal(eva, Glob.User.userID);
			Assert.Equal("eva", Glob.User.loginName);
			Assert.Equal("111000", Can(Glob.User));
			// A list of groups is allowed if the user is in any one of them.
			Assert.True(Glob.User.HaveRights("vip, members", null));
			Assert.True(UserDbUtils.VerifyPwd("heslo"));
			LoginUtils.LogOff();
			Assert.True(Glob.User.isAnonymous);
			// Log-off expires the cookie.
			Assert.True(HttpContext.Current.Response.Cookies["jellyAuth"].Expires < DateTime.Now);
			// The same cookie sent with a different User-Agent is not accepted.
			Cms.Request("default.aspx", "", null, "Cookie: jellyAuth=" + cookie, "User-Agent: other");
			Assert.True(Glob.User.isAnonymous);

			XmlElement price = (XmlElement)SiteConfig.Current.GetNode("/Types/Type[@name=\"Article\"]/*[@name=\"price\"]");
			// The type forbids editing price, but the admin still has edit rights on that node.
			Assert.False(CmsVarType.Get("Article")["price"].isEditingAllowed);
			Assert.True(CmsVarType.Get("Article")["title"].isEditingAllowed);
			Assert.True(UserInfo.Get(adam).HaveEditRights(price));
			Assert.Equal("111100", Can(UserInfo.Get(adam)));
			Assert.Equal("111110", Can(UserInfo.Get(root)));
			Assert.True(LoginUtils.Login("root", "x"));
			string rootCookie = HttpContext.Current.Response.Cookies["jellyAuth"].Value;
			UserDbUtils.EditPwd(eva, "nove");
			UserDbUtils.DeleteUser(adam);
			UserDbUtils.EditUser(root, "root", UserAccess.Blocked, MakeRights(false, false, false), new[] { "vip" });
			// The name is already taken by another user, compared regardless of case.
			Assert.False(UserDbUtils.VerifyLoginName(root, "EVA"));
			Fresh();
			// A user saved as Blocked reads back with Denied access.
			Assert.Equal(UserAccess.Denied, UserInfo.Get(root).access);
			Assert.Equal(new[] { "vip" }, UserInfo.Get(root).GetGroups());
			// With all rights cleared, the user still counts as a logged-in user: "110000".
			Assert.Equal("110000", Can(UserInfo.Get(root)));
			// The login above set the A login time; B is still unset.
			Assert.NotEqual(DateTime.MinValue, UserInfo.Get(eva).timeLastLoginA);
			Assert.Equal(DateTime.MinValue, UserInfo.Get(eva).timeLastLoginB);
			Assert.Null(UserInfo.Get(adam));
			Assert.False(LoginUtils.Login("root", "x")); // blocked: neither a login nor an earlier cookie lets in
			Cms.Request("default.aspx", "", null, "Cookie: jellyAuth=" + rootCookie);
			Assert.True(Glob.User.isAnonymous);
			Assert.True(LoginUtils.Login("eva", "nove"));
		}

		[Fact]
		public void Rights_NoUsersDefined_EveryoneMayExceptAnybodyDeniedOrNobodyAllowed()
		{
			Start();
			Add("news", Cs, 0, "title", "A", "visibleFor", "vip");
			// With no users defined, the current user has sysAdmin rights.
			Assert.False(LoginUtils.IsUsers());
			Assert.True(Glob.User.rights.isSysAdmin);
			Assert.True(Glob.User.HaveRights("admin, vip", "user"));
			// Denying anybody denies everyone, and allowing nobody allows no one.
			Assert.False(Glob.User.HaveRights(null, "anybody"));
			Assert.False(Glob.User.HaveRights("nobody", null));
			// The security filter lets the vip-only item through.
			Assert.Equal("A", Titles(Collection.Get(Cs, "news").ApplySecurity(Cs, ".visibleFor", null)));
		}

		[Fact]
		public void Rights_DeniedUser_DenyGroupsWinAndTheSecurityFilterHides()
		{
			Start();
			UserDbUtils.AddUser("vip", "x", UserAccess.Allowed, Rights.None, new[] { "vip" });
			Add("news", Cs, 0, "title", "A", "visibleFor", "vip");
			Add("news", Cs, 0, "title", "B", "visibleFor", "members, editor");
			HttpContext c = Fresh();
			// Once a user exists, anonymous requests see neither item.
			Assert.Equal("", Titles(Collection.Get(Cs, "news").ApplySecurity(Cs, ".visibleFor", null)));
			LoginUtils.Login("vip", "x");
			Cms.Request("default.aspx", "", null, "Cookie: jellyAuth=" + c.Response.Cookies["jellyAuth"].Value);
			Assert.Equal("A", Titles(Collection.Get(Cs, "news").ApplySecurity(Cs, ".visibleFor", null)));
			// The allow list passes, but the vip deny group hides the item: deny wins.
			Assert.Equal("", Titles(Collection.Get(Cs, "news").ApplySecurity(Cs, "user", "vip")));
			Assert.False(Glob.User.HaveRights("vip", "vip"));
			Assert.False(Glob.User.HaveRights("editor", null));
			// The field used for groups must hold groups, and groups must be defined; otherwise
			// CmsException is thrown.
			Assert.Throws<CmsException>(() => Collection.Get(Cs, "news").ApplySecurity(Cs, ".title", null));
			Assert.Throws<CmsException>(() => Collection.Get(Cs, "news").ApplySecurity(Cs, "ghosts", null));
		}

		[Fact]
		public void C10_Formatting_DatesNumbersRestAndTables()
		{
			Start();
			DateTime d = new DateTime(2024, 3, 5, 14, 7, 0);
			// Cs dates default to day/month/year; the extra true argument adds the time.
			Assert.Equal("5/3/2024", FormatUtils.FormatDate(Cs, d, null));
			Assert.Equal("5/3/2024, 14:07", FormatUtils.FormatDate(Cs, d, null, true));
			Assert.Equal("5.3.", FormatUtils.FormatDate(Cs, d, "shortDate"));
			// shortDate+3d shifts the date by three days, from the 5th to the 8th.
			Assert.Equal("8.3.", FormatUtils.FormatDate(Cs, d, "shortDate+3d"));
			Assert.Equal("05 Mar 2024", FormatUtils.FormatDate(En, d, "dd MMM yyyy"));
			Assert.Equal("1,234.50", FormatUtils.FormatDecimal(En, 1234.5m, null, 2));
			// The price format uses Czech currency formatting even when the language passed is En.
			Assert.Equal(string.Format(new System.Globalization.CultureInfo("cs-CZ"), "{0:#,##0.00} Kč", 1234.5m), FormatUtils.FormatDecimal(En, 1234.5m, "price", 2));
			// jsCode writes an invariant number with no grouping.
			Assert.Equal("1234.5", FormatUtils.FormatDecimal(Cs, 1234.5m, "jsCode", 2));
			// A null int written with jsonCode gives the literal null.
			Assert.Equal("null", FormatUtils.FormatInt(Cs, null, "jsonCode"));
			Assert.Equal("0042", FormatUtils.FormatInt(Cs, 42, "0000"));
			Assert.Equal("<p>Ahoj <em>světe</em></p><p>Druhý <strong>odstavec</strong></p>",
				FormatUtils.FormatText("Ahoj *světe*\n\nDruhý **odstavec**", TextInterpretation.Rest, null));
			// A line underlined with = becomes h2, and dash lines become list items.
			Assert.Equal("<h2>Nadpis</h2><ul><li>a&nbsp;</li><li>b</li></ul>", Rest.Format("Nadpis\n======\n\n- a\n- b"));
			Assert.Equal("x y", FormatUtils.FormatText("<b>x</b> y", TextInterpretation.Plain, "plainText"));
			// length:10 cuts at a word boundary ("jedno dva" is 9 characters) and adds a
			// non-breaking space and an ellipsis.
			Assert.Equal("jedno dva&nbsp;...", FormatUtils.FormatText("jedno dva tri ctyri", TextInterpretation.Plain, "length:10"));
			// The first line is the header row and --- ends it; the single data row is both first
			// and last.
			Assert.Equal("<tr><th class=\"col1\">Jméno</th><th class=\"col2\">Věk</th></tr>\n<tr class=\"first last\"><td class=\"col1\">Eva</td><td class=\"col2\">30</td></tr>\n",
				TableUtils.GenerateSimpleTableContent("Jméno  Věk\n---\nEva  30"));
			Assert.Equal(DateTime.Today.AddDays(2), JPDateUtils.ParseDefaultValue("today+2d"));
			Assert.Equal(new DateTime(2024, 2, 1), JPDateUtils.ParseDefaultValue("1.2.2024"));
			// An unparsable default value gives null, and ValidateDefaultValue returns a message
			// for it.
			Assert.Null(JPDateUtils.ParseDefaultValue("someday"));
			Assert.NotNull(JPDateUtils.ValidateDefaultValue("someday"));
		}

		[Fact]
		public void InvalidFormats_ThrowCmsFormatException()
		{
			Start();
			int id = Add("news", Cs, 0, "title", "A", "date", "20240105000000", "views", "3");
			Variable v = Variable.GetById(id);
			// Each field type throws CmsFormatException for a format string it cannot use.
			Assert.Throws<CmsFormatException>(() => v.GetField("date").FormatedValue(Cs, "x+3q"));
			Assert.Throws<CmsFormatException>(() => v.GetField("title").FormatedValue(Cs, "weird"));
			Assert.Throws<CmsFormatException>(() => v.GetField("views").FormatedValue(Cs, "{bad"));
			Assert.Throws<CmsFormatException>(() => v.GetField("orderField").FormatedValue(Cs, "{bad"));
		}

		[Fact]
		public void C11_DataCache_KeepsCollectionsAndVariablesUntilAChange()
		{
			Start();
			Variable.Get("home").Save();
			Add("news", Cs, 0, "title", "A");
			Collection a = Collection.Get(Cs, "news");
			// The same instance comes back until the data changes; another language gets its own
			// instance.
			Assert.Same(a, Collection.Get(Cs, "news"));
			Assert.NotSame(a, Collection.Get(En, "news"));
			Assert.Same(Collection.GetTree(Cs, "menu"), Collection.GetTree(Cs, "menu"));
			Assert.Same(Variable.Get("home"), Variable.Get("home"));
			// Adding an item invalidates the cached collection.
			Add("news", Cs, 0, "title", "B");
			Assert.NotSame(a, Collection.Get(Cs, "news"));
			Assert.Equal(2, Collection.Get(Cs, "news").Count);
			// The request flag makes every Get build a new collection.
			HttpContext.Current.Items[Bet.JellyPot.Cx.DisableCxCaching] = true;
			Assert.NotSame(Collection.Get(Cs, "news"), Collection.Get(Cs, "news"));
			// The runtime cache object is not affected by that flag.
			Assert.Same(RuntimeCacheObject.Get(), RuntimeCacheObject.Get());
			Assert.Equal(RunMode.Debug, RuntimeCacheObject.Get().runMode);
		}

		[Fact]
		public void C23_PrefsRobotsTinyCultureSlugsRedirect()
		{
			// Before start, adds a slug for the English news page to pagemap.config.
			Start(dir =>
			{
				string pm = Path.Combine(dir, "pagemap.config");
				File.WriteAllText(pm, File.ReadAllText(pm).Replace("<Language lang=\"en\">",
					"<Language lang=\"en\"><Page href=\"/en/news.aspx\" slug=\"latest\" />"));
			});
			// Changes the preference in memory; the file check below shows it was written to
			// xmlUsers.
			UserPrefs.ForUser(0).mainAdmin.barAposition = 333;
			CacheManager.ClearCache();
			Fresh();
			Assert.Contains("<barAposition>333</barAposition>", DataFile("xmlUsers"));
			Assert.Equal(333, UserPrefs.ForUser(0).mainAdmin.barAposition);

			Cms.Request("default.aspx", "", null, "User-Agent: Mozilla/5.0 (compatible; Yahoo! Slurp; http://help.yahoo.com/help/us/ysearch/slurp)", "Referer: http://a.cz/");
			Assert.True(RobotUtils.IsRobot()); // listed in admin/Misc/robots.config
			// An unlisted agent that looks like a bot counts as a robot only when no Referer is
			// sent.
			Cms.Request("default.aspx", "", null, "User-Agent: SomeBot/1");
			Assert.True(RobotUtils.IsRobot());
			Cms.Request("default.aspx", "", null, "User-Agent: SomeBot/1", "Referer: http://a.cz/");
			Assert.False(RobotUtils.IsRobot());

			Assert.False(Tiny.IsInstalled);
			// IsInstalled depends on tinymce.min.js existing under admin/tiny_mce.
			Directory.CreateDirectory(Path.Combine(Cms.AppDir, "admin", "tiny_mce"));
			File.WriteAllText(Path.Combine(Cms.AppDir, "admin", "tiny_mce", "tinymce.min.js"), "");
			Assert.True(Tiny.IsInstalled);
			// Backslashes become slashes, and the path becomes rooted.
			Assert.Equal("/css/a.css", Tiny.StyleFile("css\\a.css"));

			// cz maps to cs-CZ; an unknown code gives an empty string.
			Assert.Equal("cs-CZ", CultureUtils.GetCultureName("cz"));
			Assert.Equal("", CultureUtils.GetCultureName("xx"));

			Assert.Equal("/en/latest.aspx", PageSlugUtils.RewriteToSlugs("/en/news.aspx"));
			Assert.Equal("/en/news.aspx", PageSlugUtils.RewriteToOriginal("/en/latest.aspx"));
			// A page with no slug is left unchanged.
			Assert.Equal("/en/other.aspx", PageSlugUtils.RewriteToSlugs("/en/other.aspx"));

			Assert.True(RedirectUtils.IsValidRedirectUrl("/admin/x.aspx"));
			// Only local rooted paths pass; a path starting with two slashes, or one that climbs
			// with /.., is refused.
			Assert.False(RedirectUtils.IsValidRedirectUrl("//evil.cz/"));
			Assert.False(RedirectUtils.IsValidRedirectUrl("/../x.aspx"));
			RedirectUtils.Redirect("/x.aspx");
			Assert.Equal("/x.aspx", HttpContext.Current.Response.RedirectLocation);
		}
	}
}
