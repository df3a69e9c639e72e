/*
 * Tests the CMS's URL rewrite modules, error logging and mailing, captcha verification, and
 * full-text search against a freshly started site. Start writes site.config, which defines an
 * Article type whose slug is built from its title and its author's name. Unless the sample pagemap
 * is wanted, it also writes a pagemap with Czech and English page slugs. Add stores items in both
 * languages. UseModule resets the static current rewrite module through reflection and initialises
 * a new one. The error and captcha tests run local Python servers on free ports and patch
 * runtime.config so it points at them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Configuration;
using Bet.JellyPot;
using Bet.JellyPot.Search;
using GalviRen;
using Xunit;
using ErrorUtils = Bet.JellyPot.ErrorUtils;
using JGlob = Bet.JellyPot.Glob;

namespace JellyPot.Tests
{
	public class UrlSearchTests : IDisposable
	{
		static readonly Language Cs = new Language("cs"), En = new Language("en");

		/// <summary>
		/// The title field has search priority 20. The perex field sets none, and the search tests
		/// count it at 10. The author field references the authors collection, and its name feeds
		/// the Article slug.
		/// </summary>
		const string Site = @"<?xml version='1.0' encoding='utf-8'?>
<Site xmlns='urn:jellypot:site'>
  <Project name='t' title='T' desc='T' />
  <Languages><Language name='cs' title='Česky' culture='cs-CZ' /><Language name='en' title='English' culture='en-GB' /></Languages>
  <Types>
    <Type name='Article' urlSlug='{title}-{author.name}'>
      <SimpleText name='title' langDepend='firstValue' searchable='true' searchPriority='20' />
      <Text name='perex' langDepend='firstValue' searchable='true' />
      <Reference name='author' sourceCol='authors' />
    </Type>
    <Type name='Author'><SimpleText name='name' /></Type>
  </Types>
  <Vars>
    <Collection name='news' itemType='Article' itemFormat='{title}' title='Zprávy' />
    <Collection name='authors' itemType='Author' itemFormat='{name}' title='Autoři' />
  </Vars>
</Site>";

		/// <summary>
		/// Czech slugs cover both /news and the list page. English has a slug only for the list
		/// page, so English URLs keep "news" as the folder name.
		/// </summary>
		const string PageMap = @"<?xml version='1.0' encoding='utf-8'?>
<PageMap xmlns='urn:jellypot:pagemap'>
  <Pages><Page href='/default.aspx'><Page href='/news/list.aspx' /></Page></Pages>
  <Types><Type name='Article' href='/news/list.aspx' /></Types>
  <PageSlugs>
    <Language lang='cs'><Page href='/news' slug='zpravy' /><Page href='/news/list.aspx' slug='prehled' /></Language>
    <Language lang='en'><Page href='/news/list.aspx' slug='overview' /></Language>
  </PageSlugs>
</PageMap>";

		/// <summary>
		/// Starts the site with the test's site.config (and pagemap.config with a page under /news unless samplePageMap).
		/// </summary>
		static void Start(Action<string> edit = null, bool samplePageMap = false)
		{
			Cms.Start(d =>
			{
				File.WriteAllText(d + "/site.config", Site);
				if (!samplePageMap)
				{
					File.WriteAllText(d + "/pagemap.config", PageMap);
					Directory.CreateDirectory(d + "/news");
					// A real page file is needed because the tests check that rewritten URLs end
					// up at /news/list.aspx.
					File.WriteAllText(d + "/news/list.aspx", "<%@ Page Language=\"C#\" %>list");
				}
				edit?.Invoke(d);
			});
			Cms.Request();
		}

		/// <summary>
		/// Adds an item to the collection: field name, cs value, en value (or null), ...
		/// </summary>
		static Variable Add(string col, params string[] fieldCsEn)
		{
			Collection c = Collection.Get(Cs, col);
			Variable v = c.GetEmptyVariable(Cs);
			// The arguments are read in triples. For example ("name", "Jana", null) sets name only
			// in Czech. A reference field takes the referenced item's sid as its value.
			for (int i = 0; i < fieldCsEn.Length; i += 3)
			{
				v.SetFieldValue(Cs, fieldCsEn[i], fieldCsEn[i + 1]);
				if (fieldCsEn[i + 2] != null)
					v.SetFieldValue(En, fieldCsEn[i], fieldCsEn[i + 2]);
			}
			// The item is fetched again by the id that Add returns, so callers get its id and sid.
			return Variable.GetById(c.Add(v));
		}

		/// <summary>
		/// Inits the rewrite modules web.config registers, as HttpApplication does (null: none).
		/// </summary>
		static void UseModule(Type t)
		{
			// Clearing the private static field means UrlRewriteModule.Current can only be a
			// module initialised afterwards. The tests expect it to be the one created on the next
			// line.
			typeof(UrlRewriteModule).GetField("_currentModule", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			if (t != null)
				((IHttpModule)Activator.CreateInstance(t)).Init(null);
		}

		public void Dispose()
		{
			// xUnit creates one instance per test and disposes it, so no rewrite module carries
			// over to the next test.
			UseModule(null);
		}

		static HttpContext Get(string url, params string[] headers)
		{
			// Splits at the first '?'. For example "/en/news/overview.aspx?x=1" gives the path
			// "en/news/overview.aspx" and the query "x=1".
			string[] u = url.TrimStart('/').Split('?');
			return Cms.Request(u[0], u.Length > 1 ? u[1] : "", null, headers);
		}

		[Fact]
		public void C19_SampleSite_RewriteModuleFromWebConfig_SlugUrlsInTwoLanguages()
		{
			Start(samplePageMap: true);
			HttpModulesSection s = (HttpModulesSection)WebConfigurationManager.GetSection("system.web/httpModules");
			// Initialises each module registered in web.config's httpModules section that derives
			// from UrlRewriteModule.
			foreach (Type t in s.Modules.Cast<HttpModuleAction>().Select(m => Type.GetType(m.Type)).Where(t => t != null && t.IsSubclassOf(typeof(UrlRewriteModule))))
				UseModule(t);
			Assert.IsType<SimpleUrlRewriteModule>(UrlRewriteModule.Current);
			Variable v = Add("news", "title", "Počasí na horách", "Mountain weather", "author", Add("authors", "name", "Jana", null).sid, null);

			string cs = UrlRewriteModule.Current.CalculateUrl(Cs, new Url("/default.aspx"), v).fullUrl;
			string en = UrlRewriteModule.Current.CalculateUrl(En, new Url("/default.aspx").GetTranslation(En), v).fullUrl;
			// The slug is the title plus the author name, lowercased, without accents and joined
			// by hyphens, then the sid: "Počasí na horách" and "Jana" give
			// "pocasi-na-horach-jana-".
			Assert.Equal("/default/pocasi-na-horach-jana-" + v.sid + ".aspx", cs);
			Assert.Equal("/en/home/mountain-weather-jana-" + v.sid + ".aspx", en);
			// When the page path has no .aspx extension, the module puts the item in an r query
			// parameter instead of a slug.
			Assert.Equal("/default?r=" + v.sid, UrlRewriteModule.Current.CalculateUrl(Cs, new Url("/default"), v).fullUrl);
			foreach (string url in new[] { cs, en })
			{
				Assert.Equal("/default.aspx", Get(url).Request.FilePath);
				Assert.Equal(v.id, JGlob.CurrentRequest.mainVariable.id);
			}
			// The last URL in the loop was the English one, so the request leaves English as the
			// current language.
			Assert.Equal("en", JGlob.Lang.name);
			Assert.Equal(v.id, VarPath.GetVarId(v.name));
			Assert.NotEmpty(Cms.Page("en/home.aspx"));
		}

		[Theory]
		[InlineData(typeof(NullUrlRewriteModule), "cs", "/news/list.aspx", "/news/list.aspx?r={0}&r2={1}")]
		[InlineData(typeof(NullUrlRewriteModule), "en", "/news/list.aspx", "/en/news/list.aspx?r={0}&r2={1}")]
		[InlineData(typeof(DebugUrlRewriteModule), "en", "/news/list.aspx", "/en/news/list.aspx?r=news.{0}&r2=authors.{1}")]
		[InlineData(typeof(PageUrlRewriteModule), "cs", "/news/list.aspx", "/news/list/{0}.aspx?r2={1}")]
		[InlineData(typeof(SimpleUrlRewriteModule), "cs", "/news/list.aspx", "/zpravy/prehled/pocasi-na-horach-jana-{0}.aspx?r2={1}")]
		[InlineData(typeof(SimpleUrlRewriteModule), "en", "/news/list.aspx", "/en/news/overview/mountain-weather-jana-{0}.aspx?r2={1}")]
		[InlineData(typeof(ExtLessUrlRewriteModule), "cs", "/news/list.aspx", "/zpravy/prehled/pocasi-na-horach-jana-{0}?r2={1}")]
		[InlineData(typeof(ExtLessUrlRewriteModule), "en", "/news/list", "/en/news/overview/mountain-weather-jana-{0}?r2={1}")]
		public void Modules_BuildAndParseVariableUrls_SlugsRoundTrip(Type module, string lang, string href, string expected)
		{
			Start();
			Variable a = Add("authors", "name", "Jana", null);
			Variable v = Add("news", "title", "Počasí na horách", "Mountain weather", "author", a.sid, null);
			UseModule(module);

			Language l = new Language(lang);
			string url = UrlRewriteModule.Current.CalculateUrl(l, new Url(href).GetTranslation(l), v, a).fullUrl;
			Assert.Equal(string.Format(expected, v.sid, a.sid), url);
			// Parsing the built URL must lead back to the same page, language and items, in the
			// order they were given.
			Assert.Equal("/news/list.aspx", Get(url).Request.FilePath);
			Assert.Equal(lang, JGlob.Lang.name);
			Assert.Equal(new[] { v.id, a.id }, JGlob.CurrentRequest.variables.Select(x => x.id));
		}

		[Fact]
		public void ExtLess_AspxUrlRedirectsPermanentlyToUrlWithoutExtension()
		{
			Start();
			UseModule(typeof(ExtLessUrlRewriteModule));
			HttpContext c = Get("/en/news/overview.aspx?x=1");
			// The extensionless module answers .aspx URLs with a permanent redirect that keeps the
			// query string.
			Assert.Equal(301, c.Response.StatusCode);
			Assert.Equal("/en/news/overview?x=1", c.Response.RedirectLocation);
		}

		[Fact]
		public void AdminUrls_NotRewritten_LanguageFromQuery()
		{
			Start(samplePageMap: true);
			UseModule(typeof(ExtLessUrlRewriteModule));
			HttpContext c = Get("/admin/main.aspx?l=en");
			// Admin pages are not rewritten, and the l query parameter picks the language.
			Assert.Equal("/admin/main.aspx", c.Request.FilePath);
			Assert.Equal(200, c.Response.StatusCode);
			Assert.Equal("en", JGlob.Lang.name);
			// An unknown language falls back to Czech and sets the CmsDisableCxCaching context
			// item.
			Assert.True((bool)Get("/admin/main.aspx?l=xx").Items["CmsDisableCxCaching"]);
			Assert.Equal("cs", JGlob.Lang.name);
		}

		[Fact]
		public void UnknownSlug_RewritesToMissingPage_404()
		{
			Start(samplePageMap: true);
			UseModule(typeof(SimpleUrlRewriteModule));
			Assert.Equal("/default.aspx", Get("/en/home.aspx").Request.FilePath);
			// An unknown slug passes through unchanged. The page /nothing.aspx does not exist, so
			// rendering it fails with 404.
			Assert.Equal("/nothing.aspx", Get("/en/nothing.aspx").Request.FilePath);
			Assert.Equal(404, Assert.Throws<HttpException>(() => Cms.Page("en/nothing.aspx")).GetHttpCode());
		}

		[Fact]
		public void C20_ErrorsOfEachKind_RoutedToTheirLogFilesAndMail()
		{
			int port = Smtp.FreePort();
			using (Smtp smtp = new Smtp(port))
			{
				Start(d =>
				{
					// One log file per error kind. The "*" entry writes every error to all.log. A
					// further LogFile without a for attribute goes to default.log.
					string logs = string.Join("", new[] { "errs", "wrongTypes", "unvalidVars", "crawlers", "*" }
						.Select(f => string.Format("<LogFile for='{0}' path='{1}/{2}.log' />", f, d, f.Replace("*", "all"))));
					string rt = File.ReadAllText(d + "/runtime.config");
					// Forces release mode and inserts the Exceptions block just before
					// </Settings>. Only errs and crawlers are mailed, through the local SMTP
					// server.
					rt = Regex.Replace(rt, "mode=\"\\w+\"", "mode=\"release\"").Replace("</Settings>", "<Exceptions>" + logs
						+ "<LogFile path='" + d + "/default.log' /><LogMail for='errs,crawlers' smtp='127.0.0.1' port='" + port + "' from='web@test.cz' to='admin@test.cz' /></Exceptions></Settings>");
					File.WriteAllText(d + "/runtime.config", rt);
					// The container on this page expects a news item, which lets the requests
					// below trigger unknown-item and wrong-type errors.
					File.WriteAllText(d + "/c.aspx", "<%@ Page Language=\"C#\" %><JPC:Container runat=\"server\" expect=\"news\">x</JPC:Container>");
				});
				Variable a = Add("authors", "name", "Jana", null);

				HttpContext c = Cms.Request();
				c.AddError(new HttpUnhandledException("page", new InvalidOperationException("boom C20")));
				Bet.AppBase.ErrorHandler.Current.HandleError();
				ErrorUtils.EvidujChybu(ErrType.AppConfiguration, "Chybně definovaná stránka", "detail C20");
				// Three failing requests: an unknown id with a plain user agent goes to
				// unvalidVars, the author's sid (wrong type) goes to wrongTypes, and an unknown id
				// with a crawler user agent goes to crawlers. Each ends in 404.
				foreach (string[] req in new[] { new[] { "3ZZZZZ", "X" }, new[] { a.sid, "X" }, new[] { "3ZZZZZ", "Googlebot/2.1" } })
					Assert.Equal(404, ((HttpException)Assert.ThrowsAny<HttpException>(() => Cms.Page("c.aspx", "r=" + req[0], null, "User-Agent: " + req[1])).GetBaseException()).GetHttpCode());

				// The log files are written in the windows-1250 encoding, so they are read back
				// with it to match the Czech text.
				Func<string, string> log = f => File.ReadAllText(Cms.AppDir + "/" + f + ".log", Encoding.GetEncoding("windows-1250"));
				Assert.Contains("boom C20", log("errs"));
				Assert.Contains("Chybně definovaná stránka", log("errs"));
				Assert.Contains("Kontejnerová proměnná chybného typu", log("wrongTypes"));
				Assert.Contains("Neznámá kontejnerová proměnná", log("unvalidVars"));
				Assert.Contains("Neznámá kontejnerová proměnná - Robot", log("crawlers"));
				Assert.DoesNotContain("proměnn", log("errs"));
				Assert.DoesNotContain("Robot", log("unvalidVars") + log("wrongTypes"));
				// A line of 80 dashes separates entries, so counting those lines counts entries.
				// all.log holds all five errors: two general ones plus three container errors.
				Assert.Equal(3, Regex.Matches(log("default"), "-{80}").Count);
				Assert.Contains("chybného typu", log("default"));
				Assert.Equal(5, Regex.Matches(log("all"), "-{80}").Count);
				// Mail arrives for both general errors and the crawler error. The wrong-type error
				// is logged but not mailed.
				smtp.WaitFor("Subject: UnhandledException: System.InvalidOperationException");
				smtp.WaitFor("Subject: AppConfiguration: Chybně definovaná stránka");
				smtp.WaitFor("Robot");
				Assert.DoesNotContain("chybného typu", smtp.Output);
			}
		}

		sealed class ReCaptcha : IDisposable
		{
			readonly Process _p;

			public ReCaptcha(int port, string secret, string token)
			{
				// Runs the repository's Python verification server with the expected secret and
				// token, then waits until its port accepts connections, just as Smtp does.
				_p = Process.Start(new ProcessStartInfo("/usr/bin/python3", string.Format("{0}/stubs/recaptcha/server.py --port {1} --secret {2} --token {3}", Web.RepoDir, port, secret, token)) { UseShellExecute = false });
				Smtp.Until(() =>
				{
					try { using (new TcpClient("127.0.0.1", port)) return true; }
					catch (SocketException) { return false; }
				});
			}

			public void Dispose()
			{
				_p.Kill();
				_p.WaitForExit();
			}
		}

		[Fact]
		public void C21_ReCaptcha_VerifiedAgainstTheStandIn()
		{
			int port = Smtp.FreePort();
			using (new ReCaptcha(port, "s3cret", "good-token"))
			{
				// Points the site's verification URL at the local server and sets a matching
				// secret key.
				Start(d => File.WriteAllText(d + "/runtime.config", Regex.Replace(File.ReadAllText(d + "/runtime.config"),
					"<GReCaptcha [^>]*>", "<GReCaptcha url='http://127.0.0.1:" + port + "/recaptcha/api/siteverify' siteKey='k' secretKey='s3cret' />")));
				Assert.True(Bet.JellyPot.GReCaptcha.Utils.VerifyReCaptchaCode("good-token"));
				// Only the token the server was started with verifies. A different token or null
				// gives false.
				Assert.False(Bet.JellyPot.GReCaptcha.Utils.VerifyReCaptchaCode("bad-token"));
				Assert.False(Bet.JellyPot.GReCaptcha.Utils.VerifyReCaptchaCode(null));
			}
		}

		/// <summary>
		/// Three articles (rank = weight of the word by its order 10, 6.. * field priority, title 20, perex 10 * count):
		/// 1 has "horách" in the title and "sníh" once, 2 has both in the perex ("sníh" twice), 3 neither.
		/// </summary>
		static Variable[] SearchSite()
		{
			Start();
			return new[]
			{
				Add("news", "title", "Počasí na horách", "Mountain weather", "perex", "Sníh a mráz.", "Snow and frost."),
				Add("news", "title", "Zpráva o sněhu", "Snow report", "perex", "<p>Na horách napadl sníh, sníh je všude.</p>", "<p>Snow fell in the mountains.</p>"),
				Add("news", "title", "Koncert", "Concert", "perex", "Hudba na náměstí.", "Music on the square."),
			};
		}

		static int[] Search(string phrase, SearchMode mode = SearchMode.Or, string lang = "cs", CollationMode c = CollationMode.AccentSenzitive)
		{
			SearchFields f = SearchFields.VerifyAndCreate(null, null, true);
			// Returns item ids in rank order, highest first.
			return SearchModule.Current.Search(new SearchDefinition(f, mode, new Language(lang), c, phrase))
				.Cast<SearchResult>().Select(r => r.varID).ToArray();
		}

		[Fact]
		public void C22_Search_WordsInTwoLanguagesWithAndWithoutAccents()
		{
			Variable[] v = SearchSite();
			// Article 2 comes first: "sníh" appears twice in its perex, giving 10 × 10 × 2 = 200,
			// against 100 for article 1, which has it once.
			Assert.Equal(new[] { v[1].id, v[0].id }, Search("sníh"));
			Assert.Equal(new[] { v[1].id, v[0].id }, Search("snow", lang: "en"));
			// An English word is not found when searching the Czech texts.
			Assert.Empty(Search("snow"));
			// Under accent-sensitive collation "snih" does not match "sníh".
			Assert.Empty(Search("snih"));
			// Accent-insensitive matching also ignores case.
			Assert.Equal(new[] { v[1].id, v[0].id }, Search("SNIH", c: CollationMode.AccentInsezitive));
			Assert.Equal(new[] { v[2].id }, Search("namesti", c: CollationMode.AccentInsezitive));
		}

		[Fact]
		public void Search_AndOrPhrase_RankedByWordOrderFieldPriorityAndCount()
		{
			Variable[] v = SearchSite();
			// "horách" weighs 10 and "sníh" weighs 6. Article 1 scores 10 × 20 + 6 × 10 = 260 and
			// article 2 scores 10 × 10 + 6 × 10 × 2 = 220.
			Assert.Equal(new[] { v[0].id, v[1].id }, Search("horách sníh", SearchMode.And));
			Assert.Empty(Search("horách koncert", SearchMode.And));
			// In Or mode article 3 scores 6 × 20 = 120 for "koncert" in its title, which places it
			// between 200 and 100.
			Assert.Equal(new[] { v[0].id, v[2].id, v[1].id }, Search("horách koncert", SearchMode.Or));
			// The double space still matches adjacent words: "na horách" occurs in article 1's
			// title and in article 2's perex.
			Assert.Equal(new[] { v[0].id, v[1].id }, Search("na  horách", SearchMode.Phrase));
			// The two words are never adjacent in any article, so the phrase search finds nothing.
			Assert.Empty(Search("horách sníh", SearchMode.Phrase));
		}

		[Fact]
		public void Search_ResultsPaged()
		{
			SearchSite();
			SearchResultCol all = SearchModule.Current.Search(new SearchDefinition(SearchFields.GetAll(), SearchMode.Or, Cs, CollationMode.AccentSenzitive, "na"));
			IPageableCol page = all.GetRangePC(1, 2);
			// All three articles contain "na", including article 2's perex after its HTML tags.
			Assert.Equal(3, all.Count);
			// The page taken from index 1 holds the same results as the full list without its
			// first entry.
			Assert.Equal(all.Cast<SearchResult>().Skip(1).Select(r => r.v.id), page.Cast<SearchResult>().Select(r => r.v.id));
		}
	}
}
