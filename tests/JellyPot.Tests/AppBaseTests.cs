/*
 * xUnit tests that drive the AppBase layer through a simulated request in a fresh temporary
 * directory. They cover config registration, loading, validation and reload, app.config reading,
 * error logging and mailing to a local SMTP listener, mail and the retrying email queue, the cache
 * manager, texts, Obdobi periods and time buckets, user preferences, and browser and
 * assembly-method helpers. Several of these are process-wide statics, so most tests reset configs
 * or reinitialise the cache before they use them. Config loads only run through handlers that are
 * attached to Configs.BeforeLoad before the first Configs.Config or Ensure call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;
using System.Xml;
using Bet.AppBase;
using Bet.Database;
using Bet.WebUtils;
using GalviRen;
using Xunit;

namespace JellyPot.Tests
{
	public class AppBaseTests
	{
		// Cms.Start (in other test classes) leaves the CMS's Glob and ErrorHandler set: these tests run with AppBase's own.
		public AppBaseTests()
		{
			// The field names must match the private statics of Glob and ErrorHandler. After a
			// rename, GetField returns null and every test in the class fails in this constructor
			// with a NullReferenceException.
			typeof(Glob).GetField("_g", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(ErrorHandler).GetField("_eh", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}

		/// <summary>
		/// The schema requires a T element in namespace urn:t holding one or more Item elements.
		/// Each Item needs a name attribute and may hold one string Sub.
		/// </summary>
		const string Xsd = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' targetNamespace='urn:t' xmlns='urn:t' elementFormDefault='qualified'>"
			+ "<xs:element name='T'><xs:complexType><xs:sequence><xs:element name='Item' maxOccurs='unbounded'><xs:complexType><xs:sequence>"
			+ "<xs:element name='Sub' type='xs:string' minOccurs='0'/></xs:sequence><xs:attribute name='name' use='required'/>"
			+ "</xs:complexType></xs:element></xs:sequence></xs:complexType></xs:element></xs:schema>";

		/// <summary>
		/// The placeholders are {0} for the directory of both log files, {1} for the Errors catch
		/// flag and {2} for the SMTP port. Monthly rotation is what gives the db_yyyyMM.log name
		/// asserted in A2.
		/// </summary>
		const string AppCfg = "<App xmlns='urn:Bet:ns:App'><Database connString='cs'><LogFile path='{0}/db.log' rotation='Monthly'/></Database>"
			+ "<Errors catch='{1}'><LogFile path='{0}/err.log'/><LogMail smtp='127.0.0.1' port='{2}' from='app@test.cz' fromName='App' to='admin@test.cz'/></Errors></App>";

		/// <summary>
		/// Parent directories are created first so that nested names such as AppBase/xsd/app.xsd
		/// work. An existing file is overwritten, and the full path is returned for the caller to
		/// pass on.
		/// </summary>
		static string Write(string dir, string name, string text)
		{
			string p = Path.Combine(dir, name);
			Directory.CreateDirectory(Path.GetDirectoryName(p));
			File.WriteAllText(p, text);
			return p;
		}

		/// <summary>
		/// Exposes the validator as a public field so that a test can swap in Rejecting before Load
		/// runs.
		/// </summary>
		class Module : AMainModule
		{
			public AppConfigValidator validator = new AppConfigValidator();

			protected override AppConfigValidator GetAppConfigValidator() => validator;

			public void Load()
			{
				// The startup handlers must be attached before Ensure, because Ensure triggers the
				// load that raises BeforeLoad and AfterLoad.
				Configs.BeforeLoad += App_Start_BeforeConfigsLoad;
				Configs.AfterLoad += App_Start_AfterConfigsLoad;
				Configs.Ensure();
			}
		}

		/// <summary>
		/// Adds the same error whatever the config holds. A2 expects that formatted message to be
		/// the only entry in the thrown ConfigException.
		/// </summary>
		class Rejecting : AppConfigValidator
		{
			public override void Verify() => errs.Add("Chybí tag {0}.", "Errors");
		}

		static HttpContext LoadApp(string dir, string appConfig, TextWriter page = null, AppConfigValidator v = null)
		{
			// Write creates the directory and an empty placeholder, and File.Copy then overwrites
			// it with the repository schema.
			File.Copy(Path.Combine(Web.RepoDir, "tests/JellyPot.Tests/data/app.xsd"), Write(dir, "AppBase/xsd/app.xsd", ""), true);
			// A null appConfig leaves no app.config in the directory, which is the case the
			// absent-config test needs.
			if (appConfig != null)
				Write(dir, "app.config", appConfig);
			Web.ResetConfigs();
			HttpContext ctx = Web.Request(dir, output: page);
			Module m = new Module();
			if (v != null)
				m.validator = v;
			m.Load();
			return ctx;
		}

		/// <summary>
		/// Installs the main handler only while Current is still null, so a handler set up during
		/// LoadApp is kept.
		/// </summary>
		static void EnsureErrorHandler()
		{
			if (ErrorHandler.Current == null)
				ErrorHandler.SetMainErrorHandler(null);
		}

		[Fact]
		public void A1_Configs_RegisterLoadValidateXPath()
		{
			string dir = Web.TempDir();
			Write(dir, "t.xsd", Xsd);
			Write(dir, "t.config", "<T xmlns='urn:t'><Item name='a'><Sub>x</Sub></Item><Item name='b'/></T>");
			Web.ResetConfigs();
			Web.Request(dir);
			bool loaded = false;
			// Attaching here is enough because nothing loads until Configs.Config("T") below. That
			// first call raises BeforeLoad, registers T and then fires its AfterLoad.
			Configs.BeforeLoad += () =>
			{
				ConfigInfo ci = Configs.GetConfigInfo("T", "/t.config", "/t.xsd");
				ci.AfterLoad += () => loaded = true;
				ci.Register();
			};

			IConfigFile c = Configs.Config("T");

			Assert.True(loaded);
			Assert.Equal(dir, Configs.LocalAppPath);
			Assert.Equal(2, c.GetNodes("/Item").Count);
			// The {0} argument is formatted into the XPath, so 2 selects the second Item, whose
			// name is b.
			Assert.Equal("b", c.GetNodeValue("/Item[{0}]/@name", 2));
			Assert.Equal("x", ConfigUtils.GetNodeValue(c.GetNode("/Item[@name='a']"), "Sub"));
			Assert.False(c.IsNodeExists("/Item[@name='c']"));
		}

		[Fact]
		public void A1_Configs_ReloadWhenFileChangesOrAppears()
		{
			string dir = Web.TempDir();
			Write(dir, "t.config", "<T xmlns='urn:t'><Item name='a'/></T>");
			Web.ResetConfigs();
			Web.Request(dir);
			Configs.BeforeLoad += () => Configs.GetConfigInfo("T", "/t.config", null).Register();
			// O is optional and its file does not exist yet, so it loads as a document in the
			// NoConfig namespace instead of failing.
			Configs.BeforeLoad += () => Configs.GetConfigInfo("O", "/o.config", null, ConfigFileMode.Optional).Register();
			Assert.Equal("a", Configs.Config("T").GetNodeValue("/Item/@name"));
			Assert.Equal("urn:Bet:ns:NoConfig", Configs.Config("O").configXml.DocumentElement.NamespaceURI);

			Write(dir, "t.config", "<T xmlns='urn:t'><Item name='bb'/></T>");
			Write(dir, "o.config", "<O xmlns='urn:o'><V>1</V></O>");
			// A new request picks up both the rewritten t.config and the newly created o.config.
			Web.Request(dir);

			Assert.Equal("bb", Configs.Config("T").GetNodeValue("/Item/@name"));
			Assert.Equal("1", Configs.Config("O").GetNodeValue("/V"));
			// X was never registered. It gives null only with ReturnsNull and throws by default,
			// and registering it with a missing required file throws as well.
			Assert.Null(Configs.Config("X", NotFoundMode.ReturnsNull));
			Assert.Throws<ConfigLoadException>(() => Configs.Config("X"));
			Assert.Throws<ConfigLoadException>(() => Configs.GetConfigInfo("X", "/x.config", null).Register());
		}

		[Fact]
		public void A1_InvalidXml_ConfigExceptionAndErrorPage()
		{
			string dir = Web.TempDir();
			string xsd = Write(dir, "t.xsd", Xsd);
			// The content has unclosed tags, so the file is malformed and both direct validation
			// and the config load fail.
			string cfg = Write(dir, "t.config", "<T xmlns='urn:t'><Item name='a'>");
			Web.ResetConfigs();
			StringWriter page = new StringWriter();
			HttpContext ctx = Web.Request(dir, output: page);
			Configs.BeforeLoad += () => Configs.GetConfigInfo("T", "/t.config", "/t.xsd").Register();

			Assert.Throws<XmlNotValidException>(() => XmlUtils.Valide(cfg, xsd));
			ConfigException e = Assert.Throws<ConfigException>(() => Configs.Ensure());
			Assert.Equal("T", e.configName);
			Assert.NotEmpty(e.errors);

			ctx.AddError(new HttpUnhandledException("page", e));
			// Wrapping the ConfigException in HttpUnhandledException still lets
			// CatchConfigException find it. It then writes the error page with status 500, the
			// message in an h2 and each error in its own paragraph.
			Assert.True(Configs.CatchConfigException());
			ctx.Response.Flush();
			Assert.Equal(500, ctx.Response.StatusCode);
			Assert.Contains("<h2>" + e.Message + "</h2>", page.ToString());
			Assert.Contains("<p>" + e.errors[0] + "</p>", page.ToString());
		}

		[Fact]
		public void A2_AppConfig_ReadFromAppFolder()
		{
			string dir = Web.TempDir();
			LoadApp(dir, string.Format(AppCfg, dir, "false", 25));

			Assert.Equal("cs", AppConfig.Current.GetNodeValue("/Database/@connString"));
			// With Monthly rotation the dated log name is db_ followed by the current year and
			// month.
			Assert.Equal(dir + "/db_" + DateTime.Now.ToString("yyyyMM") + ".log", Db.logFile.datedName);
			Assert.False(Glob.Current.errCatch);
			Assert.Equal(dir + "/err.log", Glob.Current.errLog.datedName);
			Assert.Equal("admin@test.cz", Glob.Current.errEmailServer.to);
			Assert.Equal(25, Glob.Current.errEmailServer.server.port);
		}

		[Fact]
		public void A2_AppConfig_AbsentInvalidOrRejected()
		{
			LoadApp(Web.TempDir(), null);
			// A missing app.config is not an error; AppConfig.Current just stays null.
			Assert.Null(AppConfig.Current);

			string dir = Web.TempDir();
			// A catch value of maybe makes the App config load throw a ConfigException.
			ConfigException e = Assert.Throws<ConfigException>(() => LoadApp(dir, "<App xmlns='urn:Bet:ns:App'><Errors catch='maybe'/></App>"));
			Assert.Equal("App", e.configName);

			e = Assert.Throws<ConfigException>(() => LoadApp(dir, string.Format(AppCfg, dir, "true", 25), null, new Rejecting()));
			Assert.Equal(new[] { "Chybí tag Errors." }, e.errors);
		}

		[Fact]
		public void A3_ErrorHandler_LogsAndMailsErrors()
		{
			int port = Smtp.FreePort();
			string dir = Web.TempDir();
			// The listener must stay open until both WaitFor calls return, which is why the whole
			// test runs inside the using block.
			using (Smtp smtp = new Smtp(port))
			{
				HttpContext ctx = LoadApp(dir, string.Format(AppCfg, dir, "true", port));
				EnsureErrorHandler();
				ctx.AddError(new HttpUnhandledException("page", new InvalidOperationException("boom")));

				ErrorHandler.Current.HandleError();
				ErrorStruct es = new ErrorStruct(ErrType.System, "direct", "detail");
				es.EnsureLogOptions();
				// Direct sending makes the second mail go out straight away, so both subjects can
				// be awaited in turn.
				es.logOptions.directEmailSending = true;
				ErrorUtils.EvidujChybu(es);

				smtp.WaitFor("Subject: UnhandledException: System.InvalidOperationException");
				smtp.WaitFor("Subject: System: direct");
				// The log is read as windows-1250. It holds the exception text, the request URL
				// and the System entry.
				string log = File.ReadAllText(dir + "/err.log", Encoding.GetEncoding("windows-1250"));
				Assert.Contains("System.InvalidOperationException: boom", log);
				Assert.Contains("http://127.0.0.1/default.aspx", log);
				Assert.Contains("System: ", log);
			}
		}

		[Fact]
		public void A3_ErrorHandler_ConfigErrorPageOrCatchOff()
		{
			string dir = Web.TempDir();
			StringWriter page = new StringWriter();
			HttpContext ctx = LoadApp(dir, string.Format(AppCfg, dir, "true", Smtp.FreePort()), page);
			EnsureErrorHandler();
			ctx.AddError(new ConfigException("T", "bad config", new[] { "line 1" }));
			ErrorHandler.Current.HandleError();
			ctx.Response.Flush();
			Assert.Contains("<h2>bad config</h2>", page.ToString());

			// This reuses the same directory. The final check therefore also shows that neither
			// the config error page above nor this run with catch off wrote err.log.
			ctx = LoadApp(dir, string.Format(AppCfg, dir, "false", Smtp.FreePort()));
			ctx.AddError(new InvalidOperationException("boom"));
			ErrorHandler.Current.HandleError();
			Assert.False(File.Exists(dir + "/err.log"));
		}

		[Fact]
		public void A4_Mail_SentAndQueuedToSmtpServer()
		{
			int port = Smtp.FreePort();
			using (Smtp smtp = new Smtp(port))
			{
				XmlDocument x = new XmlDocument();
				x.LoadXml("<S smtp='127.0.0.1' port='" + port + "'/>");
				SmtpServerDefinition s = new SmtpServerDefinition(x.DocumentElement);
				HtmlMail m = new HtmlMail { from = "a@test.cz", fromName = "A", to = "b@test.cz, c@test.cz", content = new MailContent("Html mail", "Ahoj"), htmlBody = "<p>Ahoj</p>" };
				m.AddHeader("X-Test", "1");
				m.AddAttachment("a.txt", () => new MemoryStream(Encoding.ASCII.GetBytes("data")));

				Assert.True(m.Send(s));
				// The recipient has no address part, so Send returns false.
				Assert.False(new Mail { from = "a@test.cz", to = "Jan Novák", subject = "No address", body = "text" }.Send(s, true));
				// Queued mail is delivered later, so it is awaited only after the direct mail.
				s.AddToQueue(new Mail { from = "a@test.cz", to = "b@test.cz", subject = "Queued", body = "text" });

				string o = smtp.WaitFor("Subject: Html mail");
				Assert.Contains("To: b@test.cz, c@test.cz", o);
				Assert.Contains("X-Test: 1", o);
				Assert.Contains("text/html", o);
				Assert.Contains("a.txt", o);
				smtp.WaitFor("Subject: Queued");
			}
		}

		/// <summary>
		/// Subclassing gives access to the protected Add, SendAllQueued, _queue and _queueLock.
		/// </summary>
		class Queue : EmailQueue
		{
			public static void Push(Mail m, SmtpServerDefinition s, EmailEventHandler sent)
			{
				Add(new MailData(m, s, sent, "data"));
				SendAllQueued();
			}

			public static void Retry()
			{
				// Every queued item is marked due now under the queue lock, so SendAllQueued
				// retries it at once instead of waiting for its delay.
				lock (_queueLock)
					foreach (MailData md in _queue.GetAllItems())
						md.timeToSend = DateTime.Now;
				SendAllQueued();
			}
		}

		[Fact]
		public void A4_EmailQueue_RetriesThenCallsBack()
		{
			int port = Smtp.FreePort();
			SmtpServerDefinition s = new SmtpServerDefinition { smtp = "127.0.0.1", port = port };
			EmailEventArgs res = null;
			// No listener is running on the port. Push makes attempt 1 and the first Retry makes
			// attempt 2, neither calling back. The second Retry makes attempt 3 and calls back
			// with failure, which is why hopsCount is 3.
			Queue.Push(new Mail { from = "a@test.cz", to = "b@test.cz", subject = "Lost" }, s, (o, a) => res = a);
			Queue.Retry();
			Assert.Null(res);
			Queue.Retry();
			Assert.False(res.success);
			Assert.Equal(3, res.hopsCount);
			Assert.Equal("data", res.itemData);
			Assert.NotNull(res.innerException);

			res = null;
			// Here Push fails once, the listener then starts, and the Retry succeeds on the second
			// hop.
			Queue.Push(new Mail { from = "a@test.cz", to = "b@test.cz", subject = "Late" }, s, (o, a) => res = a);
			Assert.Null(res);
			using (Smtp smtp = new Smtp(port))
			{
				Queue.Retry();
				Assert.True(res.success);
				Assert.Equal(2, res.hopsCount);
				smtp.WaitFor("Subject: Late");
			}
		}

		[Fact]
		public void A5_CacheManager_SaveGetAndRemove()
		{
			Web.Request(Web.TempDir());
			CacheManager.Inicialize(HttpRuntime.Cache);
			CacheItemRemovedReason? reason = null;
			CacheManager.Save("a5", 1, "one", DateTime.Now.AddMinutes(1), CacheItemPriority.Normal, (k, v, r) => reason = r);
			// A key plus a number is stored as key-number, which is why a5 with 2 can be read back
			// as a5-2.
			CacheManager.SaveSliding("a5", 2, "two", TimeSpan.FromMinutes(1));

			Assert.Equal("one", CacheManager.Get("a5", 1));
			Assert.Equal("two", CacheManager.Get("a5-2"));
			CacheManager.Remove("a5", 1);
			Assert.Null(CacheManager.Get("a5", 1));
			// Removing the item fires the callback given to Save, with reason Removed.
			Assert.Equal(CacheItemRemovedReason.Removed, reason);
		}

		[Fact]
		public void A5_Cache_RemoveSubsetAndClearByRegex()
		{
			Web.Request(Web.TempDir());
			CacheManager.Inicialize(HttpRuntime.Cache);
			foreach (string k in new[] { "s5", "s5-1", "s5-2", "s5x", "t5-1", "t5-2" })
				CacheManager.Save(k, k, DateTime.Now.AddMinutes(1));
			Regex re = new Regex("^[st]5");

			// RemoveSubset drops s5 and its dash-numbered entries s5-1 and s5-2. It keeps s5x and
			// every t5 key.
			CacheManager.RemoveSubset("s5");
			Assert.Equal(new[] { "s5x", "t5-1", "t5-2" }, CacheUtils.GetCacheContent(re).Keys.Cast<string>().OrderBy(k => k));
			CacheUtils.ClearCache(new Regex("^t5-1"));
			CacheManager.ClearCache(new Regex("^s5"));
			Assert.Equal(new[] { "t5-2" }, CacheManager.GetCacheContent(re).Keys.Cast<string>());
		}

		class FileTexts : ITextsFactory
		{
			public TextFile f;
			public string Get(string xPath) => f.GetText(xPath);
			public string Get(string xPath, int count) => string.Format(f.GetText(xPath), count);
			public string GetOpt(string xPath) => f.GetText(xPath) ?? "";
			public string GetOpt(string xPath, int count) => GetOpt(xPath);
		}

		[Fact]
		public void A6_Texts_FromTextFile()
		{
			string p = Write(Web.TempDir(), "texts.xml", "<texts><menu><home>Domů</home><about htmlContent='true'>O <b>nás</b></about></menu>"
				+ "<items>{0} položek</items><code decodeHtml='true'>&lt;b&gt;</code><code>x</code></texts>");
			FieldInfo tf = typeof(Texts).GetField("_tf", BindingFlags.Static | BindingFlags.NonPublic);
			// _tf is reset before each SetFactory call, because a second SetFactory throws once a
			// factory is set, as the next assert shows.
			tf.SetValue(null, null);
			Texts.SetFactory(null);
			// With a null factory, Get returns an empty string rather than throwing.
			Assert.Equal("", Texts.Get("menu/home"));
			tf.SetValue(null, null);
			FileTexts ft = new FileTexts { f = TextFile.Load(p) };
			Texts.SetFactory(ft);
			Assert.Throws<Exception>(() => Texts.SetFactory(ft));

			Assert.Equal("Domů", Texts.Get("menu/home"));
			Assert.Equal("O <b>nás</b>", Texts.Get("menu/about"));
			Assert.Equal("3 položek", Texts.Get("items", 3));
			// The file has two code elements. Get returns x, from the second one, and
			// NonUniqueNodes reports the path.
			Assert.Equal("x", Texts.Get("code"));
			Assert.Equal(new[] { "code" }, ft.f.NonUniqueNodes());
			File.WriteAllText(p, "<texts><code decodeHtml='true'>&lt;b&gt;</code></texts>");
			// Ensure reloads the rewritten file, and the decodeHtml attribute turns the escaped
			// text into real markup.
			ft.f.Ensure();
			Assert.Equal("<b>", Texts.Get("code"));
			Assert.Equal("", Texts.GetOpt("menu/home"));
		}

		[Fact]
		public void A7_Obdobi_WeekIntoWhereAndMonthBuckets()
		{
			// The week runs from the Monday on or before the date to the following Monday,
			// exclusive. CopyAndMove(2) shifts it by two weeks.
			Obdobi t = Obdobi.GetTyden(new DateTime(2026, 12, 10));
			Assert.Equal(new DateTime(2026, 12, 7), t.dateFrom);
			Assert.Equal(new DateTime(2026, 12, 14), t.dateTo);
			Assert.True(t.IsTyden);
			Assert.Equal(new DateTime(2026, 12, 21), t.CopyAndMove(2).dateFrom);
			Obdobi q = Obdobi.GetCtvrtleti(new DateTime(2024, 5, 15));
			Assert.Equal(new[] { new DateTime(2024, 4, 1), new DateTime(2024, 7, 1) }, new[] { q.dateFrom, q.dateTo });
			Where w = new Where(GroupType.And);
			w.AddObdobi("d", t);
			// The Where clause is half-open: from dateFrom inclusive to dateTo exclusive, both in
			// yyyyMMdd form.
			Assert.Equal("(d >= '20261207' AND d < '20261214')", w.Get());

			// The range from mid-January to the first of April gives three monthly buckets. Each
			// bucket's item is its month number, so a date in February maps to 2.
			TimeGrainCol<int> c = TimeGrainCol<int>.Create(new DateTime(2026, 1, 15), new DateTime(2026, 4, 1), Obdobi.Jednotka.Mesic, (f, to) => f.Month);
			Assert.Equal(3, c.Count);
			TimeGrain<int> g = c.GetForDate(new DateTime(2026, 2, 20));
			Assert.Equal(2, g.dataItem);
			Assert.True(g.obdobi.IsMesic);
		}

		[Fact]
		public void A7_Obdobi_PresetsFromToday()
		{
			DateTime d = DateTime.Today;
			Assert.Equal(d.AddDays(-1), Obdobi.Vcera.dateFrom);
			Assert.True(Obdobi.TentoTyden.IsTyden && Obdobi.TentoTyden.Obsahuje(DateTime.Now));
			Assert.Equal(14, Obdobi.DalsiDvaTydny.delka);
			Assert.Equal(new DateTime(d.Year, d.Month, 1).AddMonths(-1), Obdobi.MinulyMesic.dateFrom);
			Obdobi q = Obdobi.TotoCtvrtleti;
			// Quarter start month is (month - 1) / 3 * 3 + 1. For example, month 5 gives 4 / 3 * 3
			// + 1 = 4.
			Assert.Equal(new DateTime(d.Year, (d.Month - 1) / 3 * 3 + 1, 1), q.dateFrom);
			Assert.Equal(q.dateFrom.AddMonths(3), q.dateTo);
			Assert.True(Obdobi.MinulyRok.IsRok);
			Assert.Equal(d.Year - 1, Obdobi.MinulyRok.dateFrom.Year);

			Obdobi all = Obdobi.Libovolne;
			Assert.False(all.isOmezujici);
			Assert.Equal(int.MaxValue, all.delka);
			Where w = new Where(GroupType.And);
			// An unrestricted period adds nothing, so Get returns an empty string.
			w.AddObdobi("d", all);
			Assert.Equal("", w.Get());
			w = new Where(GroupType.And);
			// OdDne restricts only the lower bound, so the clause has no upper limit.
			w.AddObdobi("d", new Obdobi(d, d, Obdobi.ZpusobOmezeni.OdDne, Obdobi.Jednotka.Den));
			Assert.Equal("d >= '" + d.ToString("yyyyMMdd") + "'", w.Get());
		}

		[Theory]
		[InlineData(Obdobi.Jednotka.Den, 62, "2026-12-10")]
		[InlineData(Obdobi.Jednotka.Tyden, 10, "2026-12-07")]
		[InlineData(Obdobi.Jednotka.CtrnactDni, 5, "2026-12-07")]
		[InlineData(Obdobi.Jednotka.Mesic, 3, "2026-12-01")]
		[InlineData(Obdobi.Jednotka.Ctvrtleti, 2, "2026-10-01")]
		[InlineData(Obdobi.Jednotka.Rok, 2, "2026-01-01")]
		public void A7_TimeGrainCol_SplitsIntoUnitBuckets(Obdobi.Jednotka j, int count, string first)
		{
			// The range spans 62 days, so daily buckets number 62. Larger units start at the unit
			// boundary on or before the start date, and the last bucket reaches past the end.
			TimeGrainCol<string> c = TimeGrainCol<string>.Create(new DateTime(2026, 12, 10), new DateTime(2027, 2, 10), j);
			Assert.Equal(count, c.Count);
			Assert.Equal(DateTime.Parse(first), c[0].dateFrom);
			Assert.Equal(c[0].dateTo, c[1].dateFrom);
			Assert.True(c[count - 1].dateTo >= new DateTime(2027, 2, 10));
		}

		[Fact]
		public void A7_TimeGrainCol_BeforeAfterAndDynamicItems()
		{
			int made = 0;
			TimeGrainCol<string> c = TimeGrainCol<string>.Create(new DateTime(2026, 1, 1), new DateTime(2026, 3, 1), Obdobi.Jednotka.Mesic,
				(f, t) => { made++; return f.ToString("yyyyMM") + "-" + t.ToString("yyyyMM"); }, true, null);
			c.includeBefore = c.includeAfter = true;

			// The count is the two monthly buckets plus one Before bucket and one After bucket.
			Assert.Equal(4, c.Count);
			Assert.Equal(TimeGrainType.Before, c.GetForDate(new DateTime(2025, 5, 1)).typ);
			TimeGrain<string> after = c.GetForDate(new DateTime(2026, 3, 1));
			Assert.Equal(TimeGrainType.After, after.typ);
			// The After bucket's item uses 999912 as its open end.
			Assert.Equal("202603-999912", after.dataItem);
			Assert.Equal("202602-202603", c[2].dataItem);
			int n = made;
			Assert.Equal("000101-999912", c.dataItem);
			// Reading c.dataItem builds the item for the whole range, calling the factory exactly
			// once more.
			Assert.Equal(n + 1, made);
		}

		class Prefs : AUserPrefsSet
		{
			public readonly Dictionary<string, string> store = new Dictionary<string, string>();
			public bool cleared;

			public Prefs(int userID) : base(userID) { }

			public object Get(object defaultValue) => GetPreference(defaultValue);

			/// <summary>
			/// The store key joins user ID, variable name and index. For user 7, an Int32
			/// preference at index 0 becomes 7Int320.
			/// </summary>
			protected override string GetVariable(int userID, string varName, int varIdx) => store.TryGetValue(userID + varName + varIdx, out string v) ? v : null;

			protected override void SetVariable(int userID, string varName, int varIdx, string value) => store[userID + varName + varIdx] = value;

			protected override void ClearAll(int userID) => cleared = true;
		}

		[Fact]
		public void A8_UserPrefs_CachedAndWrittenBack()
		{
			Web.Request(Web.TempDir());
			CacheManager.Inicialize(HttpRuntime.Cache);
			EnsureErrorHandler();
			Prefs p = new Prefs(7);
			p.store["7Int320"] = Serialization.XmlSerialize(42);
			p.store["7Boolean0"] = "<bad";

			Assert.Equal(42, p.Get(0));
			// The stored text for the Boolean preference cannot be deserialised, so the passed
			// default true is returned.
			Assert.Equal(true, p.Get(true));
			p.store.Clear();
			// The value comes back even after the store is emptied, so the first read must have
			// cached it.
			Assert.Equal(42, p.Get(0));
			p.ClearAllPreferences();

			Assert.True(p.cleared);
			// ClearAllPreferences calls ClearAll and also writes the cached value 42 back through
			// SetVariable.
			Assert.Equal(42, Serialization.XmlDeserialize<int>(p.store["7Int320"]));
		}

		[Fact]
		public void A9_Browser_AndAppBaseUtils()
		{
			Web.Request(Web.WebDir, "default.aspx", "", null,
				"User-Agent: Mozilla/5.0 (Macintosh) Chrome/120", "Accept-Language: en;q=0.5, cs, de-AT;q=0.8", "Cookie: k=v");

			Assert.True(Browser.isChrome && Browser.isMac && !Browser.isIE);
			Browser.Lang[] l = Browser.Languages;
			// Languages are ordered by quality: cs with none given ranks above de-AT at 0.8 and en
			// at 0.5. Quality is scaled by 1000, so 0.5 becomes 500.
			Assert.Equal(new[] { "cs", "de", "en" }, l.Select(x => x.langName));
			Assert.Equal("AT", l[1].country);
			Assert.Equal(500, l[2].quality);
			Assert.Equal("v", AppBaseUtils.InvokeAssemblyMethod("ab:CookieUtils.CookieValue", "k"));
		}

		[Theory]
		[InlineData("CookieUtils.CookieValue")]
		[InlineData("xx:CookieUtils.CookieValue")]
		[InlineData("ab:NoSuchType.CookieValue")]
		[InlineData("ab:CookieUtils.NoSuchMethod")]
		public void A9_AppBaseUtils_RejectsUnknownMethod(string name)
		{
			Web.Request(Web.WebDir);
			Assert.Throws<ArgumentException>(() => AppBaseUtils.GetAssemblyMethodInfo(name));
		}
	}
}
