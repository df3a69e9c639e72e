/*
 * Tests that run the library's web controls through full ASP.NET page requests and compare what
 * they write (HTML, inline JavaScript, JSON, spreadsheet markup) and the typed values they read
 * back from posted forms. Each test passes a build callback that adds controls to the page. Page
 * runs the page as a GET or POST on the context returned by Web.Request and gives back the written
 * text. PostBack first does a GET, then posts the scraped hidden fields together with the test's
 * own fields. The constructor swaps shared static state for known defaults and Dispose puts it
 * back. Code that must run inside the page lifecycle goes through AtLoad.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;
using Xunit;
using Ex = Bet.AppBase.ExcelUI;

namespace JellyPot.Tests
{
	/// <summary>
	/// xUnit creates a new instance for each test and calls Dispose after it, so the field
	/// initializers below capture the static values just before this test's constructor overwrites
	/// them.
	/// </summary>
	public class RhymixTests : IDisposable
	{
		/// <summary>
		/// Reflection handle for the private static _g of Glob; the constructor writes null into it
		/// and Dispose writes back the captured value.
		/// </summary>
		static readonly FieldInfo G = typeof(Glob).GetField("_g", BindingFlags.Static | BindingFlags.NonPublic);
		/// <summary>
		/// Reflection handle for the private static _tf of Texts, the text factory that FormatUtils
		/// and the controls read their messages from; R20 replaces it mid-test.
		/// </summary>
		static readonly FieldInfo Tf = typeof(Texts).GetField("_tf", BindingFlags.Static | BindingFlags.NonPublic);
		/// <summary>
		/// Field initializers run before the constructor body, so g and tf hold whatever was
		/// installed before this instance reset them.
		/// </summary>
		readonly object g = G.GetValue(null), tf = Tf.GetValue(null);
		/// <summary>
		/// The version number, the omit libraries flag and the culture are captured the same way,
		/// for Dispose to restore.
		/// </summary>
		readonly string version = JsUtils.versionNumber;
		readonly bool omitLibs = PageUtils.omitControlJsLibs;
		readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;

		// The library as it runs without the CMS: the default Glob, texts from the code (their Czech defaults), Czech culture.
		public RhymixTests()
		{
			G.SetValue(null, null);
			Tf.SetValue(null, new DefaultTextFactory());
			JsUtils.versionNumber = null;
			PageUtils.omitControlJsLibs = false;
			// The Czech culture drives the formats expected below, such as the decimal comma in "1
			// 234,50" and day names like "čt".
			Thread.CurrentThread.CurrentCulture = new CultureInfo("cs-CZ");
		}

		public void Dispose()
		{
			// Restores in the same fields the constructor changed, so a test that changes Tf
			// itself (R20) still leaves the original factory behind.
			G.SetValue(null, g);
			Tf.SetValue(null, tf);
			JsUtils.versionNumber = version;
			PageUtils.omitControlJsLibs = omitLibs;
			Thread.CurrentThread.CurrentCulture = culture;
		}

		/// <summary>
		/// Static so tests can read the response headers and content type of the last Page call
		/// after it returns; each test reads it right after its own Page call.
		/// </summary>
		static HttpContext ctx;

		// The page built by build, processed (GET, or POST of the url-encoded form) in appDir; returns what it wrote.
		static string Page(Action<Control> build, string form = null, string appDir = null, params string[] headers)
		{
			// All page output goes to this writer, which is handed to Web.Request together with
			// the file name and the optional form body and headers ("Name: value" strings such as
			// User-Agent or Cookie).
			var sw = new StringWriter();
			// appDir defaults to Web.WebDir; the spreadsheet tests pass a temp directory so that
			// style files written there can be found.
			ctx = Web.Request(appDir ?? Web.WebDir, "default.aspx", "", form, sw, headers);
			((IHttpHandler)new ASP.rhymix_aspx(build)).ProcessRequest(ctx);
			// The response buffers its output, so Flush is needed before reading sw; without it
			// the text could still be in the buffer.
			ctx.Response.Flush();
			// Newlines are normalized so that expected strings can use \n; R2_Dependencies renders
			// through RenderUtils.Render instead and so still expects \r\n.
			return sw.ToString().Replace("\r\n", "\n");
		}

		// The controls in a form: a GET, then the post back of the hidden fields it wrote (ViewState) and the given "name=value" fields.
		static string PostBack(Action<Control> build, params string[] fields)
		{
			// Postback controls and the hidden __ fields are written only inside a server form, so
			// the controls go into an HtmlForm "f"; the same delegate builds both requests, so the
			// control tree and its ViewState match.
			Action<Control> inForm = p => { var f = new HtmlForm { ID = "f" }; p.Controls.Add(f); build(f); };
			// Picks each hidden field whose name starts with "__" and is written as name, id,
			// value in that order (for example __VIEWSTATE), keeping the value as written in the
			// HTML. The test's fields are appended after them.
			var post = Regex.Matches(Page(inForm), "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"").Cast<Match>()
				.Select(m => m.Groups[1].Value + "=" + m.Groups[2].Value).Concat(fields)
				.GroupBy(f => f.Substring(0, f.IndexOf('=')), (k, fs) => k + "=" + HttpUtility.UrlEncode(fs.Last().Substring(k.Length + 1)));
			// A non-null form makes this second request a POST carrying the ViewState from the
			// first.
			return Page(inForm, string.Join("&", post));
		}

		/// <summary>
		/// Runs the page and returns what it threw, or null when nothing was thrown.
		/// </summary>
		static Exception Fails(Action<Control> build)
		{
			var e = Record.Exception(() => Page(build));
			// ASP.NET pages wrap exceptions from the lifecycle in HttpUnhandledException, so the
			// inner exception is returned for the tests to check its type or message.
			return e is HttpUnhandledException ? e.InnerException : e;
		}

		/// <summary>
		/// A control whose OnLoad only runs the callback, so registration and value code executes
		/// during the page's load phase with the request context in place. base.OnLoad is not
		/// called, so its own Load event is not raised.
		/// </summary>
		class AtLoad : Control
		{
			readonly Action a;
			public AtLoad(Action a) { this.a = a; }
			protected override void OnLoad(EventArgs e) { a(); }
		}

		/// <summary>
		/// Load runs through the tree in order, so an AtLoad added before other controls runs
		/// before their OnLoad, and one added after them runs after.
		/// </summary>
		static void OnLoad(Control p, Action a) { p.Controls.Add(new AtLoad(a)); }

		/// <summary>
		/// Returns the control with its own type so that tests can keep a reference and chain calls
		/// such as Add(f, ...).Click.
		/// </summary>
		static T Add<T>(Control p, T c) where T : Control { p.Controls.Add(c); return c; }

		/// <summary>
		/// Takes factories rather than controls because the builder runs its delegate each time the
		/// template is instantiated; each repeater item or header then gets fresh controls.
		/// </summary>
		static CompiledTemplateBuilder Tpl(params Func<Control>[] cs)
		{
			return new CompiledTemplateBuilder(c => { foreach (var f in cs) c.Controls.Add(f()); });
		}

		[Fact]
		public void R1_JsTagAndBody_WriteWhatControlsRegistered()
		{
			// With a version set, library paths get "_7" before ".min.js" or ".js": "/js/a.min.js"
			// becomes "/js/a_7.min.js" and jSelect becomes "jSelect_7.js", while the jQuery path
			// stays as it is in the expected output.
			JsUtils.versionNumber = "7";
			var html = Page(p =>
			{
				OnLoad(p, () =>
				{
					JsUtils.RegisterJsLib("/js/a.min.js");
					JsUtils.RegisterJsLib(JsLibs.Controls.JSelect);
					JsUtils.RegisterJsNamespace("U", "BetJs.Utils");
					JsUtils.RegisterJsVariableOnce("x", 1);
					// The second registration of "x" is ignored, so the script holds only "var x =
					// 1;".
					JsUtils.RegisterJsVariableOnce("x", 2);
					// The arguments fill the placeholders as in string.Format: "go({0});" with 1
					// gives "go(1);".
					JsUtils.OnDocumentReady("go({0});", 1);
					JsUtils.OnLoad("a();");
					// JsPriority.First puts "b();" ahead of the earlier "a();" in the body onload.
					JsUtils.OnLoad(JsPriority.First, "b();");
					JsUtils.RegisterCssFile("/c.css");
					// The expected output holds no link for "/C.css"; only "/c.css" appears.
					JsUtils.RegisterCssFile("/C.css", "print");
					JsUtils.RegisterCssCode("p{}");
					JsUtils.RegisteHtmlCode("<i></i>");
					// Ending HTML is written just before </body>, after the body's own content
					// "text".
					RenderUtils.RegisterEndingHtmlCode("<b>{0}</b>", "end");
				});
				// StyleLink writes where it stands, ahead of the JsTag output, with its relative
				// href rooted as "/s.css".
				Add(p, new StyleLink { href = "s.css" });
				Add(p, new JsTag());
				// The expected output holds one set of tags, so the second JsTag writes nothing.
				Add(p, new JsTag());
				Add(p, new Body()).Controls.Add(new LiteralControl("text"));
			});
			// JsTag writes the library scripts first (jQuery pulled in ahead of jSelect), then one
			// inline script with namespaces, variables and the document-ready code, then CSS
			// links, style code and HTML code.
			Assert.Equal("<link href=\"/s.css\" type=\"text/css\" rel=\"stylesheet\" media=\"all\" />"
				+ "<script type=\"text/javascript\" src=\"/js/a_7.min.js\"></script>\n"
				+ "<script type=\"text/javascript\" src=\"/AppBase/jScripts/jQuery/minified/jquery-3.6.0.min.js\"></script>\n"
				+ "<script type=\"text/javascript\" src=\"/AppBase/jScripts/controls/jSelect_7.js\"></script>\n"
				+ "<script type=\"text/javascript\">\nvar U = BetJs.Utils;\nvar x = 1;\n$(document).ready(function() {\ngo(1);\n});\n</script>"
				+ "<link href=\"/c.css\" type=\"text/css\" rel=\"stylesheet\" media=\"all\" /><style media=\"all\" type=\"text/css\">p{}</style><i></i>\n"
				+ "<body onload=\"b(); a();\">text<b>end</b></body>", html);
		}

		[Fact]
		public void R1_OnSubmit_JoinedByJsTagBeforeBody()
		{
			var html = Page(p =>
			{
				// OnSubmitLast goes last whatever order it was registered in. Each piece loses
				// "return " and a trailing ";" and is wrapped in parentheses: "return a();",
				// "b()", "c();" become (a()) && (b()) && (c()).
				OnLoad(p, () => { JsUtils.OnSubmit("return a();"); JsUtils.OnSubmitLast("c();"); JsUtils.OnSubmit("b()"); });
				Add(p, new JsTag());
				Add(p, new Body()).Controls.Add(new HtmlForm { ID = "f" });
			});
			Assert.Contains("function gnrJsutilsOnsubmit() { return (a()) && (b()) && (c()); }", html);
			// The form inside Body calls the generated function; the search starts at "<body>" so
			// the match is the form's handler, not the function definition.
			Assert.Contains("return gnrJsutilsOnsubmit();", html.Substring(html.IndexOf("<body>")));
			// The submit code is computed by JsTag, so a Body placed before it has nothing to
			// write and the page fails with this message.
			var e = Fails(p => { OnLoad(p, () => JsUtils.OnSubmit("a()")); Add(p, new Body()); Add(p, new JsTag()); });
			Assert.StartsWith("Js kod udalosti OnSumbit nebyl dosud spocitan", e.Message);
		}

		[Fact]
		public void R2_LibraryTags_RegisterLibrariesAfterTheirDependencies()
		{
			var html = Page(p =>
			{
				// The UiCore tag brings jQuery ahead of jquery-ui in the expected list.
				Add(p, new JQuery { jsLib = JQuery.LibName.UiCore });
				Add(p, new JsLib { jsLib = JsLib.LibName.Tables });
				Add(p, new JsLib { href = "x.js" });
				// The pack registers at load, after the tags above, so its libraries follow
				// "x.js", each with its dependencies first (utils, datetime and decimal before
				// controls_date).
				OnLoad(p, () => new JsLibraryPack(JsLibs.Controls.DatumDobaCasCena, JsLibs.Dialogs).Register());
				Add(p, new JsTag());
			});
			// Strips the leading "/" and the optional "AppBase/jScripts/" so that the library
			// paths and the plain "x.js" can be compared in one list.
			var libs = Regex.Matches(html, "src=\"/(AppBase/jScripts/)?([^\"]+)\"").Cast<Match>().Select(m => m.Groups[2].Value);
			Assert.Equal(new[] { "jQuery/minified/jquery-3.6.0.min.js", "jQuery/minified/jquery-ui-1.13.0/jquery-ui.min.js", "common/browsers.js",
				"common/tables.js", "x.js", "common/utils.js", "common/datetime.js", "common/decimal.js", "controls/controls_date.js", "controls/dialogs.js" }, libs);
		}

		[Fact]
		public void R2_Dependencies_OnceInOrderCyclesAndAjaxRefused()
		{
			// A request context is created without building a page; the registrations and the
			// Render call below run against it directly.
			Web.Request(Web.WebDir);
			var a = new JsSimpleLibrary("/a.js");
			// c depends on b and a, and b on a, so a is written once, before b, and c comes last,
			// even though a is reachable two ways.
			JsUtils.RegisterJsLib(new JsSimpleLibrary("/c.js", new JsSimpleLibrary("/b.js", a), a));
			Assert.Equal("<script type=\"text/javascript\" src=\"/a.js\"></script>\r\n<script type=\"text/javascript\" src=\"/b.js\"></script>\r\n"
				+ "<script type=\"text/javascript\" src=\"/c.js\"></script>\r\n", RenderUtils.Render(new JsTag()));
			// "/A.js" differs from "/a.js" only in case, and the message shows it is taken as part
			// of a cycle a → b → A.
			var e = Assert.Throws<ArgumentException>(() => JsUtils.RegisterJsLib(new JsSimpleLibrary("/a.js", new JsSimpleLibrary("/b.js", new JsSimpleLibrary("/A.js")))));
			Assert.Equal("IJsLibrary /A.js is part of cyclic dependens.", e.Message);
			// With IsAjax set, registering a library throws JsException.
			PageUtils.IsAjax = true;
			Assert.Throws<JsException>(() => JsLibs.Utils.Register());
		}

		[Fact]
		public void R3_JsonTag_WritesRegisteredValuesAsEscapedJson()
		{
			var html = Page(p =>
			{
				OnLoad(p, () =>
				{
					// The value holds a quote, an apostrophe, a newline and a backslash; the JSON
					// escapes the quote, the newline and the backslash and leaves the apostrophe
					// as it is.
					JsUtils.RegisterJsVariable("msg", "a\"b'c\n\\");
					JsUtils.RegisterJsVariable("n", new[] { 1, 2 });
				});
				Add(p, new JsonTag());
			});
			// JsonTag writes all registered variables as one JSON object inside a div with class
			// "jsonData".
			Assert.Equal("<div class=\"jsonData\">{\"msg\":\"a\\\"b'c\\n\\\\\",\"n\":[1,2]}</div>", html);
			// A tab is escaped as \t by JsonValue.ToString.
			Assert.Equal("\"x\\ty\"", ((JsonValue)"x\ty").ToString());
		}

		[Fact]
		public void R3_JsValues_JsLiteralsOrJsonAndWhatJsonTagRefuses()
		{
			var o = new JsObject();
			// A null string comes out as undefined in Code and as null in CodeJson;
			// JsValue.undefined does the same.
			o["s"] = (string)null;
			o["d"] = -1.5m;
			o["a"] = new[] { "x'y\"" };
			o["u"] = JsValue.undefined;
			// Code writes single-quoted strings and escapes the apostrophe but not the double
			// quote, and its keys are not quoted; CodeJson quotes keys and escapes the double
			// quote instead.
			Assert.Equal("{s:undefined,d:-1.5,a:['x\\'y\"'],u:undefined}", o.Code());
			Assert.Equal("{\"s\":null,\"d\":-1.5,\"a\":[\"x'y\\\"\"],\"u\":null}", o.CodeJson());
			Assert.Equal("var f = function(){};", new JsPairForFunction("f", new JsFunction("function(){}")).GetDeclaration());
			// JsonTag throws JsException when the page registered plain script or a library, as
			// either cannot be carried in JSON.
			Assert.IsType<JsException>(Fails(p => { OnLoad(p, () => JsUtils.RegisterJs("a();")); Add(p, new JsonTag()); }));
			Assert.IsType<JsException>(Fails(p => { OnLoad(p, () => JsLibs.Utils.Register()); Add(p, new JsonTag()); }));
		}

		[Fact]
		public void R4_HtmlPrimitives_RenderTagAttributesClassesAndModes()
		{
			var html = Page(p =>
			{
				// tag replaces the element name, writeID writes the id "x" as given, and the title
				// is HTML-encoded.
				var d = new Div { tag = "p", ID = "x", writeID = true, title = "a \"b\" <c>" };
				d.AddClass("one two");
				// Classes are split on spaces and duplicates skipped: "one two" then "two three"
				// gives "one two three".
				CssUtils.AddClass(d, "two three");
				// A Span with no class writes its bare text "hi" without a span element.
				d.Controls.Add(new Span { Text = "hi" });
				d.Controls.Add(new Span { Text = "you", CssClass = "b" });
				d.Controls.Add(new Img { appSrc = "/i.png", Width = 5 });
				d.Controls.Add(new Txt { text = "edit", visibleMode = "edit" });
				d.Controls.Add(new Txt { text = "view", visibleMode = "view" });
				p.Controls.Add(d);
				// The mode "Edit" is added at load; the control with visibleMode "edit" is shown
				// and the one with "view" writes nothing, as the expected output shows.
				OnLoad(p, () => VisibleMode.Add("Edit"));
			});
			Assert.Equal("<p id=\"x\" title=\"a &quot;b&quot; &lt;c&gt;\" class=\"one two three\">hi<span class=\"b\">you</span>"
				+ "<img src=\"/i.png\" width=\"5\" />edit</p>", html);
			// AddClass("a b", "c") gives "a b c", and ToggleClass with false removes "a", leaving
			// "b c".
			Assert.Equal("b c", CssUtils.ToggleClass(CssUtils.AddClass("a b", "c"), "a", false));
		}

		[Fact]
		public void R5_FormFields_PostBackTheirTypedValues()
		{
			// The build runs once per request, so after PostBack these variables hold the controls
			// of the second, posted request.
			Hidden h = null; HiddenInt hi = null; HiddenLong hl = null; Input i = null; Check ch = null; MiniCheck mc = null; TextArea ta = null;
			bool clicked = false;
			var html = PostBack(f =>
			{
				h = Add(f, new Hidden { ID = "h" });
				hi = Add(f, new HiddenInt { ID = "hi" });
				hl = Add(f, new HiddenLong { ID = "hl" });
				i = Add(f, new Input { ID = "i", onEnter = "go()" });
				ch = Add(f, new Check { ID = "ch" });
				mc = Add(f, new MiniCheck { ID = "mc" });
				ta = Add(f, new TextArea { ID = "ta" });
				// A disabled JsButton gets both the disabled attribute and the "disabled" class.
				Add(f, new JsButton { Text = "OK", Enabled = false });
				// Click fires because "__EVENTTARGET=lb" is posted.
				Add(f, new LnkButton { ID = "lb", Text = "go" }).Click += (s, e) => clicked = true;
			}, "h=a\"b", "hi=5", "hl=5000000000", "i=text", "ch=on", "mc=1", "ta=x&y", "__EVENTTARGET=lb");
			// hl reads 5000000000, past the int range; "ch=on" and "mc=1" both read as true.
			Assert.Equal(("a\"b", 5, 5000000000L, "text", true, true, "x&y", true), (h.Value, hi.Value, hl.Value, i.Value, ch.Value, mc.Value, ta.Value, clicked));
			Assert.Contains("<input type=\"hidden\" name=\"h\" value=\"a&quot;b\" /><input type=\"hidden\" name=\"hi\" value=\"5\" />"
				+ "<input type=\"hidden\" name=\"hl\" value=\"5000000000\" />"
				+ "<input onkeydown=\"BetJs.Utils.OnEnter(this, event, function(){go()});\" name=\"i\" value=\"text\" type=\"text\" />"
				+ "<input type=\"checkbox\" name=\"ch\" checked=\"checked\" />"
				+ "<span class=\"miniCheckChecked\" onclick=\"BetJs.Controls.MiniCheckSubmit('mc');\"><input type=\"hidden\" name=\"mc\" value=\"1\" /></span>"
				+ "<textarea name=\"ta\">x&amp;y</textarea><input type=\"button\" value=\"OK\" disabled=\"disabled\" class=\"disabled\" />"
				+ "<span onclick=\"__doPostBack('lb','')\">go</span>", html);
		}

		[Fact]
		public void R5_PostBack_PostedFieldWinsViewStateKeepsTheAbsentOnes()
		{
			Input i = null, i2 = null; Hidden h = null; HiddenInt hi = null; TextArea ta = null; Check ch = null; Datum d = null; Cas c = null; Doba db = null;
			PostBack(f =>
			{
				i = Add(f, new Input { ID = "i" });
				i2 = Add(f, new Input { ID = "i2" });
				h = Add(f, new Hidden { ID = "h" });
				hi = Add(f, new HiddenInt { ID = "hi" });
				ta = Add(f, new TextArea { ID = "ta" });
				ch = Add(f, new Check { ID = "ch" });
				d = Add(f, new Datum { ID = "d" });
				c = Add(f, new Cas { ID = "c" });
				db = Add(f, new Doba { ID = "db" });
				OnLoad(f, () =>
				{
					// Values are set only on the GET; on the POST each control keeps its ViewState
					// value unless its field was posted.
					if (f.Page.IsPostBack) return;
					i.Value = i2.Value = h.Value = ta.Value = "vs";
					hi.Value = 3;
					ch.Value = true;
					// Disabled, the checkbox is not expected in the post, and the test expects its
					// ViewState value true to stay.
					ch.Enabled = false;
					d.Value = new DateTime(2024, 2, 1);
					c.Value = new TimeSpan(7, 30, 0);
					db.Value = 90;
				});
			}, "i2=post");
			Assert.Equal(("vs", "post", "vs", 3, "vs", true), (i.Value, i2.Value, h.Value, hi.Value, ta.Value, ch.Value));
			Assert.Equal((new DateTime(2024, 2, 1), new TimeSpan(7, 30, 0), 90), (d.Value, c.Value, db.Value));
			// A read-only Input still writes its value into the page.
			Assert.Contains("name=\"ro\" value=\"jen cist\"", Page(p => Add(p, new Input { ID = "ro", Readonly = true, Value = "jen cist" })));
		}

		[Fact]
		public void R6_CzechInputs_PostBackDatesTimesPricesAndDurations()
		{
			Datum d = null; DatumN dn = null; Cas c = null; Cena ce = null; Doba db = null;
			// Starts as all true, so the later check for all false shows the load callback ran and
			// saw the posted text.
			var empty = (true, true, true);
			var html = PostBack(f =>
			{
				d = Add(f, new Datum { ID = "d" });
				dn = Add(f, new DatumN { ID = "dn" });
				// The nullable mode is written as data-nullable="true" for the client script.
				c = Add(f, new Cas { ID = "c", nullable = Cas.NullableMode.True });
				// precision 1 only goes out as data-precision; the posted "1 234,56" still reads
				// as 1234.56.
				ce = Add(f, new Cena { ID = "ce", precision = 1 });
				// In hour mode "1:30" reads as 90 minutes.
				db = Add(f, new Doba { ID = "db", hourMode = true });
				OnLoad(f, () => empty = (d.isEmpty, c.isEmpty, db.isEmpty));
				Add(f, new JsTag());
				Add(f, new Body());
			}, "d=1.2.2024", "dn=", "c=7:30", "ce=1 234,56", "db=1:30");
			Assert.Equal((new DateTime(2024, 2, 1), (DateTime?)null, new TimeSpan(7, 30, 0), 1234.56m, 90), (d.Value, dn.Value, c.Value, ce.Value, db.Value));
			Assert.Equal((false, false, false), empty);
			// The day field shows "čt" because 1.2.2024 is a Thursday.
			Assert.Contains("<input type=\"text\" name=\"dDen\" class=\"txDatumDen\" disabled=\"disabled\" value=\"čt\" />"
				+ "<input type=\"text\" name=\"d\" value=\"1.2.2024\" class=\"txDatum jDatum\" />"
				+ "<img src=\"/AppBase/img/calendar.gif\" width=\"16\" height=\"14\" onclick=\"BetJs.UI.Calendar.Show('d');\" alt=\"ikona kalendáře\" title=\"výběr data z kalendáře\" />", html);
			Assert.Contains("<input name=\"c\" value=\"7:30\" data-nullable=\"true\" class=\"txCas jCas\" />"
				+ "<input type=\"text\" name=\"ce\" value=\"1 234,56\" data-precision=\"1\" class=\"txCena jCena\" />"
				+ "<input data-hourMode=\"true\" name=\"db\" value=\"1:30\" class=\"txDoba jDoba\" />", html);
			Assert.Contains("src=\"/AppBase/jScripts/controls/controls_date.js\"", html);
			// Body writes the calendar markup at its start.
			Assert.Contains("<body><div class=\"calendar\">", html);
			Assert.Contains("<table id=\"dnCalendar\">\n<tr class=\"calMonthName\">", html);
			// Day names start on Monday, as in Czech use.
			Assert.Contains("<tr class=\"calDayName\"><td>po</td><td>út</td><td>st</td><td>čt</td><td>pá</td><td>so</td><td>ne</td></tr>", html);
		}

		[Fact]
		public void R6_CzechInputs_RejectInvalidText()
		{
			Datum d = null; Cas c = null, c24 = null; Cena ce = null; Doba db = null;
			// The form string is posted directly, without a prior GET or ViewState.
			Page(p =>
			{
				d = Add(p, new Datum { ID = "d" });
				c = Add(p, new Cas { ID = "c" });
				c24 = Add(p, new Cas { ID = "c24", allow24Value = true });
				ce = Add(p, new Cena { ID = "ce" });
				db = Add(p, new Doba { ID = "db" });
			}, "d=31.2.2024&c=7:75&c24=24:00&ce=12,x&db=abc");
			Assert.Equal((false, false, true, false, false), (d.isValid, c.isValid, c24.isValid, ce.isValid, db.isValid));
			// Invalid text leaves the defaults: 1.1.1900, zero time, 0 price and 0 minutes.
			Assert.Equal((new DateTime(1900, 1, 1), TimeSpan.Zero, 0m, 0), (d.Value, c.Value, ce.Value, db.Value));
			// A Cena precision of 6 makes the page fail with this message.
			Assert.StartsWith("Presnost controlu Cena", Fails(p => Add(p, new Cena { ID = "ce", precision = 6 })).Message);
		}

		[Fact]
		public void R7_Selects_PostBackTheChosenValue()
		{
			Select s = null; StringSelect ss = null; LongSelect ls = null; JSelect js = null; JStringSelect jss = null; JLongSelect jls = null; JInput ji = null;
			var html = PostBack(f =>
			{
				s = Add(f, new Select { ID = "s" });
				ss = Add(f, new StringSelect { ID = "ss" });
				ls = Add(f, new LongSelect { ID = "ls" });
				js = Add(f, new JSelect { ID = "js" });
				jss = Add(f, new JStringSelect { ID = "jss" });
				jls = Add(f, new JLongSelect { ID = "jls" });
				ji = Add(f, new JInput { ID = "ji" });
				OnLoad(f, () =>
				{
					// Items are added only on the GET; on the POST they come back from ViewState,
					// which lets the posted values be matched.
					if (f.Page.IsPostBack) return;
					s.AddItem(1, "Jedna");
					s.AddItem(2, "Dva");
					ss.AddItem("a", "A");
					ss.AddItem("b", "B");
					ls.AddItem(1L, "L1");
					ls.AddItem(5000000000L, "L5");
					js.AddItem(1, "Jedna");
					js.AddItem(2, "Dva");
					jss.AddItem("b", "B");
					jls.AddItem(5000000000L, "L5");
					// JInput takes its suggestions through DataBind, not AddItem.
					ji.DataSource = new[] { "Praha", "Brno" };
					ji.DataBind();
				});
				// Body writes the item lists of JSelect and JInput at its start.
				Add(f, new Body());
			}, "s=2", "ss=b", "ls=5000000000", "js=2", "jss=b", "jls=5000000000", "ji=Br");
			Assert.Equal((2, "b", 5000000000L, 2, "b", 5000000000L, "Br"), (s.Value, ss.Value, ls.Value, js.Value, jss.Value, jls.Value, ji.Value));
			Assert.Contains("<select size=\"1\" name=\"s\"><option value=\"1\">Jedna</option>\n<option selected=\"selected\" value=\"2\">Dva</option>\n</select>", html);
			// JSelect writes a visible text input named with "Txt" that shows the item text, plus
			// a hidden input carrying the value.
			Assert.Contains("<input type=\"text\" name=\"jsTxt\" value=\"Dva\" class=\"jSelect\" /><input type=\"hidden\" name=\"js\" value=\"2\" />", html);
			Assert.Contains("<input class=\"jInput\" name=\"ji\" value=\"Br\" type=\"text\" />", html);
			Assert.Contains("<body><div class=\"jSelectList\" id=\"jsList\">\n<p data-value=\"1\" class=\"jItem\">Jedna</p>\n<p data-value=\"2\" class=\"jItem\">Dva</p>\n</div>", html);
			Assert.Contains("<div class=\"jSelectList\" id=\"jiList\">\n<p class=\"jItem\" data-value=\"Praha\">Praha</p>\n<p class=\"jItem\" data-value=\"Brno\">Brno</p>\n</div>", html);
		}

		[Fact]
		public void R7_JSelect_FormattedItemsEmptyItemAndReadonly()
		{
			var html = Page(p =>
			{
				// The format method replaces each item's content and search text, and disables the
				// item with value "2" (class jDisabledItem).
				var js = Add(p, new JSelect { ID = "js", ItemFormatMethod = li => new JListItem(li) { content = "<b>" + li.Text + "</b>", searchText = "x", isDisabled = li.Value == "2" } });
				// The empty item is listed with class jHiddenItem.
				js.AddEmptyItem(0, "-");
				js.AddItem(1, "Jedna");
				js.AddItem(2, "Dva");
				js.Value = 1;
				// Read-only, the text input gets the readonly attribute and the classes
				// "jSelectReadonly readonly".
				var ro = Add(p, new JStringSelect { ID = "ro", Readonly = true });
				ro.AddItem("a", "A");
				Add(p, new Body());
			});
			Assert.Equal("<input type=\"text\" name=\"jsTxt\" value=\"Jedna\" class=\"jSelect\" /><input type=\"hidden\" name=\"js\" value=\"1\" />"
				+ "<input type=\"text\" name=\"roTxt\" value=\"A\" class=\"jSelectReadonly readonly\" readonly=\"readonly\" /><input type=\"hidden\" name=\"ro\" value=\"a\" />"
				+ "<body><div class=\"jSelectList\" id=\"jsList\">\n<p data-value=\"0\" data-text=\"-\" data-srch=\"x\" class=\"jHiddenItem\"><b>-</b></p>\n"
				+ "<p data-value=\"1\" data-text=\"Jedna\" data-srch=\"x\" class=\"jItem\"><b>Jedna</b></p>\n"
				+ "<p data-value=\"2\" data-text=\"Dva\" data-srch=\"x\" class=\"jItem jDisabledItem\"><b>Dva</b></p>\n</div></body>", html);
		}

		[Fact]
		public void R8_Pickers_PostBackTheSelectedItems()
		{
			ListPicker lp = null; ListPickerLong lpl = null; ListPickerString lps = null; jm03 jm = null;
			var html = PostBack(f =>
			{
				lp = Add(f, new ListPicker { ID = "lp", SelectedItemsText = "Vybrané", AllItemsText = "Vše" });
				lpl = Add(f, new ListPickerLong { ID = "lpl" });
				lps = Add(f, new ListPickerString { ID = "lps" });
				jm = Add(f, new jm03 { ID = "jm" });
				OnLoad(f, () =>
				{
					if (f.Page.IsPostBack) return;
					lp.AddItem(1, "Jedna");
					lp.AddItem(2, "Dva");
					// The text is written as is, so "<b>Tři</b>" stays markup inside the option.
					lp.AddItem(3, "<b>Tři</b>", true);
					// Disabled items go to the client as the array TiLpDisabledlp.
					lp.DisabledItems = new[] { 3 };
					lpl.AddItem(1L, "L1");
					lpl.AddItem(5000000000L, "L5");
					lps.AddItem("a", "A");
					lps.AddItem("b", "B");
					jm.AddItem(1, "Jedna");
					jm.AddItem(2, "Dva");
					jm.AddItem(3, "Tři");
				});
				Add(f, new JsTag());
				Add(f, new Body());
			}, "lpSelectedState=2,3", "lplSelectedState=5000000000", "lpsSelectedState=b", "jm=1,3");
			Assert.Equal(new[] { 2, 3 }, lp.SelectedItems);
			Assert.Equal(new[] { 5000000000L }, lpl.SelectedItems);
			Assert.Equal(new[] { "b" }, lps.SelectedItems);
			Assert.Equal(new[] { 1, 3 }, jm.SelectedItems);
			Assert.Contains("<table id=\"lp\"><tr><td class=\"tcol1\">Vybrané</td><td class=\"tcol2\">&nbsp;</td><td class=\"tcol3\">Vše</td></tr>"
				+ "<tr><td class=\"tcol1\"><select name=\"lpDstList\" title=\"\" class=\"listPicker listPickerA\" multiple=\"multiple\" size=\"5\"", html);
			Assert.Contains("<option value=\"2\">Dva</option>\n<option value=\"3\"><b>Tři</b></option>\n</select>", html);
			Assert.Contains("<select name=\"lpSrcList\" class=\"listPicker listPickerB\" multiple=\"multiple\" size=\"5\"", html);
			// The disabled list [3] appears as script.
			Assert.Contains("var TiLpDisabledlp = [3];", html);
			Assert.Contains("<input type=\"hidden\" name=\"jm\" value=\"\" /><input name=\"jmSel\" type=\"text\" class=\"jInput arrowed\" />", html);
			// The selected items 1 and 3 are marked with jCh.
			Assert.Contains("<p class=\"jItem jCh\" data-value=\"1\">Jedna</p>\n<p class=\"jItem\" data-value=\"2\">Dva</p>\n<p class=\"jItem jCh\" data-value=\"3\">Tři</p>", html);
		}

		[Fact]
		public void R9_Valide_MarksBadInputsWithTheirMessage()
		{
			bool[] ok = null;
			var html = Page(p =>
			{
				var a = Add(p, new Input { ID = "a" });
				var b = Add(p, new Input { ID = "b" });
				var c = Add(p, new Input { ID = "c" });
				var d = Add(p, new Input { ID = "d" });
				var e = Add(p, new TextArea { ID = "e" });
				var s = Add(p, new Select { ID = "s" });
				// With the calendar disabled, the date field writes no calendar icon.
				var dt = Add(p, new Datum { ID = "dt", calendarEnable = ADatum.CalendarEnable.False });
				var m = Add(p, new BadInputMsg());
				Add(p, new BadInput());
				OnLoad(p, () =>
				{
					// Each check marks a failing control with class badInput and a title holding
					// its message.
					ok = new[] { Valide.NotEmpty(a), Valide.NotEmptyAndLength(b, 5), Valide.Range(c, 1, 10), Valide.IsEmailOrEmpty(d),
						Valide.NotEmpty(e), Valide.NotEqual(s, 0), Valide.IsValidOrEmpty(dt) };
					// Arguments fill the message as in string.Format: "Chyba {0}" with 1 gives
					// "Chyba 1".
					m.AddErr("Chyba {0}", 1);
				});
			}, "a=+&b=abcdef&c=12&d=x%40y.cz&e=12&dt=31.2.2024");
			Assert.Equal(new[] { false, false, false, true, true, false, false }, ok);
			// BadInput writes nothing here; the message paragraph comes from BadInputMsg.
			Assert.Equal("<input class=\"badInput\" title=\"Pole musí být vyplněno.\" name=\"a\" value=\" \" type=\"text\" />"
				+ "<input class=\"badInput\" title=\"Text nemůže být být delší než 5 znaků (nyní má 6 znaků).\" name=\"b\" value=\"abcdef\" type=\"text\" />"
				+ "<input class=\"badInput\" title=\"Pole musí být vyplněno číslem v rozsahu 1 až 10 včetně.\" name=\"c\" value=\"12\" type=\"text\" />"
				+ "<input name=\"d\" value=\"x@y.cz\" type=\"text\" /><textarea name=\"e\">12</textarea>"
				+ "<select size=\"1\" title=\"Vyberte prosím hodnotu.\" class=\"badInput\" name=\"s\"></select>"
				+ "<input type=\"text\" name=\"dtDen\" class=\"txDatumDen\" disabled=\"disabled\" value=\"\" />"
				+ "<input class=\"badInput txDatum jDatum\" title=\"V poli musí být datum ve tvaru d/m/rrrr nebo pole musí zůstat prázdné.\" type=\"text\" name=\"dt\" value=\"31.2.2024\" />"
				+ "<p class=\"badInputMsg\">Chyba 1</p>", html);
		}

		[Fact]
		public void R10_TreeRepeater_IndexesRowsLevelsAndCollapsedGroups()
		{
			var html = Page(p =>
			{
				// Row ids are "rp-" plus the row index. Id 1 is expanded, so A's icon gets class
				// s1 and its child shows; B stays collapsed (s0) and its child B1 gets
				// jCollapsedRow.
				Add(p, new TreeRepeater
				{
					ID = "rp",
					DataSource = new[]
					{
						new { Id = 1, Name = "A", Level = 0 }, new { Id = 2, Name = "A1", Level = 1 },
						new { Id = 3, Name = "B", Level = 0 }, new { Id = 4, Name = "B1", Level = 1 }
					},
					ExpandedItems = new RpItemIds(new[] { 1 }),
					onChange = "ch()",
					Item = Tpl(() =>
					{
						// onclick fills {arg} from ArgField (Name) and atts fills {Level} from the
						// field, so the first row gets onclick="go('A')" and data-l="0".
						var row = new RpRow { tag = "tr", IdField = "Id", LevelField = "Level", ArgField = "Name", onclick = "go('{arg}')", atts = "data-l:{Level}" };
						row.Controls.Add(new RpTreeIcon());
						row.Controls.Add(new RpItem { Field = "Name" });
						return row;
					})
				});
				Add(p, new JsTag());
			});
			Assert.StartsWith("<tr id=\"rp-0\" onclick=\"go('A')\" data-l=\"0\"><span id=\"groupIcon-rp-0\" class=\"s1\"></span>A</tr>"
				+ "<tr id=\"rp-1\" onclick=\"go('A1')\" data-l=\"1\"><span id=\"groupIcon-rp-1\" class=\"s0\" style=\"margin-left:1em\"></span>A1</tr>"
				+ "<tr id=\"rp-2\" onclick=\"go('B')\" data-l=\"0\"><span id=\"groupIcon-rp-2\" class=\"s0\"></span>B</tr>"
				+ "<tr id=\"rp-3\" onclick=\"go('B1')\" class=\"jCollapsedRow\" data-l=\"1\">", html);
			// In this output the state array holds 1 for the expanded A, 0 for the collapsed B and
			// 2 for each leaf; the names list the IdField values.
			Assert.Contains("var rpAlevels = [0, 1, 0, 1];\nvar rpAstate = [1, 2, 0, 2];\nvar rpAnames = ['1', '2', '3', '4'];\nvar rpAtypes = [0, 0, 0, 0];\nvar rpOnChange = 'ch()';", html);
		}

		[Fact]
		public void R10_SelectableTableRepeater_CellsSumAndPostedSelection()
		{
			SimpleRepeater rp = null;
			// 1234.5 prints as "1 234,50" with a no-break space, -2 gets the negative class and 0
			// prints as the Nula text "-".
			var data = new[] { new { Id = 7, Cena = 1234.5m }, new { Id = 8, Cena = -2m }, new { Id = 9, Cena = 0m } };
			var html = PostBack(f =>
			{
				rp = Add(f, new TableRepeater
				{
					ID = "rp", IsSelectable = true, idField = "Id", rowLength = 2, DataSource = data,
					Header = Tpl(() => new LiteralControl("<table><tr>")),
					Item = Tpl(() => new RpItem { tag = "td", Field = "Cena", format = Formats.Cena, Nula = "-", NegativeClass = "neg" }),
					RowSeparator = Tpl(() => new LiteralControl("</tr><tr>")),
					EmptyItem = Tpl(() => new LiteralControl("<td></td>")),
					Footer = Tpl(() => new SumSelectedCell { tag = "td", precision = 2 }, () => new LiteralControl("</tr></table>"))
				});
				Add(f, new JsTag());
				Add(f, new Body());
			}, "rpSelected=7^^9");
			Assert.Equal(new[] { 7, 9 }, rp.selectedItemsInt);
			// The sum cell goes out empty with its precision, for the client to fill.
			Assert.Contains("<input type=\"hidden\" name=\"rpSelected\" value=\"7^^9\" /><table><tr><td>1\u00a0234,50</td><td class=\" neg\">-2,00</td></tr>"
				+ "<tr><td>-</td><td></td><td class=\"xrp-sum\" data-precision=\"2\">&nbsp;</td></tr></table>", html);
			Assert.Contains("var rpAnames = ['7', '8', '9'];", html);
			// A selectable repeater registers SetSelected in the body onload.
			Assert.Contains("<body onload=\"BetJs.Tables.SetSelected('rp');\">", html);
		}

		[Fact]
		public void R10_RpLimiter_CapsRowsUntilShowAllIsPostedForTheSameData()
		{
			int requests = 0;
			// The first three requests of the two run("hLimiter-rp=1") calls (the GETs and the
			// first POST) bind 5 rows; the fourth, the second POST, binds 6. run(null) never
			// increments requests, because the || stops early.
			Func<string, string> run = post => PostBack(f =>
			{
				Add(f, new RpLimiter { forRepeater = "rp", defaultLimit = 2 });
				Add(f, new SimpleSortRepeater { ID = "rp", DataSource = Enumerable.Range(1, post == null || requests++ < 3 ? 5 : 6), Item = Tpl(() => new RpItem { Field = "" }) });
			}, post ?? "x=");
			var limited = "Bylo nalezeno 5 záznamů, <span class=\"rpLimiterWarn\">zobrazuji pouze prvních 2 záznamů.</span> | "
				+ "<span class=\"linkHover svZeleny rpLimiterLink\" onclick=\"BetJs.Controls.Sort.ZmenLimit('hLimiter-rp')\">zobrazit vše</span>";
			// With the limit 2, only "12" is written, with the warning, the "show all" link and
			// the hidden limiter value 0.
			Assert.Contains("<span class=\"rpLimiterWarnBox\">" + limited + "</span><input type=\"hidden\" name=\"hLimiter-rp\" value=\"0\" /><input type=\"hidden\" name=\"sortrp\" />12</form>", run(null));
			// Posting 1 for the same five rows writes all of them, "12345", with the plain count.
			Assert.Contains("\nBylo nalezeno 5 záznamů.<input type=\"hidden\" name=\"hLimiter-rp\" value=\"1\" /><input type=\"hidden\" name=\"sortrp\" />12345</form>", run("hLimiter-rp=1"));
			// The second POST finds six rows instead of the five it showed, so the cap and the
			// warning come back.
			Assert.Contains("Bylo nalezeno 6 záznamů, <span class=\"rpLimiterWarn\">", run("hLimiter-rp=1"));
		}

		[Fact]
		public void R10_Repeaters_RefuseMisuse()
		{
			Web.Request(Web.WebDir);
			var rp = new SimpleRepeater { ID = "rp", DataSource = new int[0] };
			rp.DataBind();
			// Binding a repeater a second time throws InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => rp.DataBind());
			// A nested repeater can be neither selectable nor bound without a parent indexer, and
			// a nested StructuredRepeater refuses ExpandedItems.
			Assert.Throws<ArgumentException>(() => new SimpleRepeater { ID = "n", isNested = true, IsSelectable = true }.DataBind());
			Assert.Contains("parent indexer was not founded", Assert.Throws<ArgumentException>(() => new SimpleRepeater { ID = "n", isNested = true }.DataBind()).Message);
			Assert.Throws<ArgumentException>(() => new StructuredRepeater { isNested = true }.ExpandedItems = new RpItemIds(null));
		}

		class Col : IACol<object>
		{
			/// <summary>
			/// Fills the inherited _al list, so the repeaters can take an IACol as their data
			/// source.
			/// </summary>
			public Col(params object[] items) { _al.AddRange(items); }
		}

		[Fact]
		public void R11_GroupRepeater_SortsIntoGroupsWithExpandIcons()
		{
			var html = Page(p =>
			{
				// The data comes in as B, A, B and is written grouped and sorted: group A
				// (collapsed, s0, its row jCollapsedRow) and then group B (expanded, s1).
				Add(p, new GroupRepeater
				{
					ID = "g", ExpandedItems = new[] { "B" }, onChange = "ch()",
					DataSource = new Col(new { G = "B", N = "b1" }, new { G = "A", N = "a1" }, new { G = "B", N = "b2" }),
					GroupTemplate = Tpl(() => { var g = new RpGroup { groupField = "G", expanded = ExpandType.ClientSide, tag = "tr" }; g.Controls.Add(new RpGroupIcon()); return g; }),
					ItemTemplate = Tpl(() => { var i = new RpGroupItem { idField = "N", tag = "tr" }; i.Controls.Add(new RpItem { Field = "N" }); return i; })
				}).DataBind();
				Add(p, new JsTag());
			});
			// Client-side expanding writes every row; the state array gives 0 for a collapsed
			// group, 1 for an expanded one and 2 for items.
			Assert.Equal("<tr id=\"g-0\"><span id=\"groupIcon-g-0\" class=\"s0\"></span></tr><tr id=\"g-1\" class=\"jCollapsedRow\">a1</tr>"
				+ "<tr id=\"g-2\"><span id=\"groupIcon-g-2\" class=\"s1\"></span></tr><tr id=\"g-3\">b1</tr><tr id=\"g-4\">b2</tr><script type=\"text/javascript\">\n"
				+ "var gAlevels = [0, 1, 0, 1, 1];\nvar gAstate = [0, 2, 1, 2, 2];\nvar gAnames = ['A', 'a1', 'B', 'b1', 'b2'];\nvar gOnChange = 'ch()';\n</script>", html);
			// A GroupRepeater throws when its ItemTemplate holds anything other than RpGroupItem.
			var e = Fails(p => Add(p, new GroupRepeater { ID = "g", DataSource = new Col(1), ItemTemplate = Tpl(() => new Span()) }).DataBind());
			Assert.StartsWith("ItemTemplate can contains only RpGroupItem control.", e.Message);
		}

		[Fact]
		public void R12_SortHeads_PostedFieldTurnsTheOrder()
		{
			SortHeadSet set = null; SimpleSortRepeater rp = null;
			var html = PostBack(f =>
			{
				set = Add(f, new SortHeadSet { ID = "sh" });
				set.Controls.Add(new SortHead { field = "Name" });
				set.Controls.Add(new SortHead { field = "Count", CssClass = "num" });
				set.Controls.Add(new SortHeadOff { colSpan = 2 });
				Add(set, new SortHeadOff()).Controls.Add(new LiteralControl("Pozn."));
				// Count descending is set only on the GET; on the POST it comes from ViewState.
				OnLoad(f, () => { if (!f.Page.IsPostBack) set.order = Order.GetSimple("Count", OrderDirection.Desc); });
				rp = Add(f, new SimpleSortRepeater { ID = "rp", DataSource = new int[0] });
			}, "sh=Name", "sortrp=Count");
			Assert.Contains("<input type=\"hidden\" name=\"sh\" /><th onclick=\"BetJs.Controls.Sort('sh','Name');\" class=\"sorder0asc\"></th>"
				+ "<th class=\"num sorder1desc\" onclick=\"BetJs.Controls.Sort('sh','Count');\"></th><th colspan=\"2\"></th><th>Pozn.</th><input type=\"hidden\" name=\"sortrp\" />", html);
			Assert.Equal(("Name", OrderDirection.Asc, "Count", OrderDirection.Desc), (set.order[0].fieldName, set.order[0].direction, set.order[1].fieldName, set.order[1].direction));
			Assert.Equal(("Count", OrderDirection.Asc, 1), (rp.order[0].fieldName, rp.order[0].direction, rp.order.Count));
			// Applying Name twice more to the order Name asc, Count desc leaves Count descending
			// alone, as the next assertion checks.
			var o = SortHeadUtils.CalculateOrder(SortHeadUtils.CalculateOrder(set.order, "Name"), "Name");
			Assert.Equal(("Count", OrderDirection.Desc, 1), (o[0].fieldName, o[0].direction, o.Count));
		}

		[Fact]
		public void R13_Prikazy_RendersCommandsAndRaisesThePostedOne()
		{
			Prikazy pr = null; int raised = 0;
			var html = PostBack(f =>
			{
				pr = Add(f, new Prikazy { onBeforeSubmit = "check()" });
				// A command placed left becomes its own button in the fL span; the others go into
				// the select of the fR span, with the default "jdi" button.
				pr.prikazy.Add(new Prikaz { Value = 1, text = "Zpět", position = Prikaz.Position.Left, title = "zpět" });
				pr.prikazy.Add(new Prikaz { Value = 2, text = "Uložit", OnClick = "confirm('?')" });
				pr.prikazy.Add(new Prikaz { Value = 3, text = "Smazat" });
				pr.prikazy.Add(new Prikaz { Value = 4, text = "Tisk" });
				pr.onSubmit += (s, e) => raised = pr.Value;
				// The fourth command is disabled on the GET, so the select lists only 2 and 3.
				OnLoad(f, () => { if (!f.Page.IsPostBack) pr.prikazy[3].Enabled = false; });
				Add(f, new JsTag());
			}, "btgPrikazAkce=2");
			Assert.Equal(2, raised);
			Assert.Contains("<p class=\"prikazy\"><span class=\"fL\"><input type=\"button\" class=\"but\" onclick=\"BtgPrikaz(1);\" value=\"Zpět\" title=\"zpět\" /></span>"
				+ "<span class=\"fR\"><select name=\"btgPrikazSelect\" size=\"1\"><option value=\"2\">Uložit</option><option value=\"3\">Smazat</option></select>&nbsp;"
				+ "<input type=\"button\" class=\"but default\" onclick=\"BtgPrikaz(0);\" value=\"jdi\" /></span>&nbsp;</p>\n<input type=\"hidden\" name=\"btgPrikazAkce\" />", html);
			// In the generated BtgPrikaz, 0 means "take the value from the select", a command with
			// OnClick uses it as the confirmation, and the onBeforeSubmit code runs only while ok
			// is not 0.
			Assert.Contains("function BtgPrikaz(a) {\n\tif (a == 0) a = BetJs.Utils.ComboGet(document.forms[0].btgPrikazSelect);\n\tvar ok = a;\n\tif (a == 2) ok = confirm('?');\n", html);
			Assert.Contains("\tif (ok != 0) {\n\t\tok = check();\n", html);
		}

		[Fact]
		public void R14_fMenu_SeparatesVisibleItemsAndGroups()
		{
			var html = Page(p =>
			{
				// In the expected output the menu opens with "&nbsp;||" and the separator writes
				// the same mark, items are otherwise joined by " | ", the invisible item writes
				// nothing and the item with separatorBefore false gets no " | " after the
				// separator.
				var m = Add(p, new fMenu { separatorSize = 1 });
				Add(m, new fMenuItem { onclick = "a()" }).Controls.Add(new LiteralControl("Nový"));
				Add(m, new fMenuText()).Controls.Add(new LiteralControl("text"));
				Add(m, new fMenuItem { Visible = false });
				Add(m, new fMenuSeparator());
				Add(m, new fMenuRpElem { separatorBefore = false }).Controls.Add(new LiteralControl("Další"));
				Add(m, new fMenuItem()).Controls.Add(new LiteralControl("Konec"));
			});
			Assert.Equal("&nbsp;|| <span onclick=\"a()\" class=\"link\">Nový</span> | <span>text</span>&nbsp;|| <span class=\"link\">Další</span> | <span class=\"link\">Konec</span>", html);
		}

		[Fact]
		public void R15_HelpIconsAndBaloons_WriteTheirTextsBeforeBodyEnd()
		{
			var html = Page(p =>
			{
				// Icons are numbered 1, 2 in order; without iconText an icon shows "(?)".
				Add(p, new HelpIcon { text = "Nápověda" });
				Add(p, new HelpIcon { text = "Druhá", baloonClass = "wide", iconText = "?" });
				// A HelpBaloon keeps its given baloonID 9.
				Add(p, new HelpBaloon { baloonID = 9, text = "Bublina" });
				Add(p, new JsTag());
				Add(p, new Body());
			});
			Assert.StartsWith("<span class=\"helpIcon\" id=\"helpIcon-1\" >(?)</span><span class=\"helpIcon\" id=\"helpIcon-2\" >?</span>", html);
			Assert.Contains("src=\"/AppBase/jScripts/controls/controls.js\"", html);
			// The baloon texts are written by Body just before </body>, and Help.Ini is added to
			// the body onload.
			Assert.EndsWith("<body onload=\"BetJs.Controls.Help.Ini();\"><div class=\"helpBaloon\" id=\"helpBaloon-1\" style=\"display:none\">Nápověda</div>"
				+ "<div class=\"helpBaloon wide\" id=\"helpBaloon-2\" style=\"display:none\">Druhá</div><div class=\"helpBaloon\" id=\"helpBaloon-9\" style=\"display:none\">Bublina</div></body>", html);
		}

		[Theory]
		[InlineData("Mozilla/5.0 Chrome/120", "DialogIni(426,351,1)", "<body>")]
		[InlineData("Mozilla/4.0 (MSIE 8.0)", "DialogIni(428,351,1)", "<body onresize=\"BetJs.Dialogs.Resize();\">")]
		[InlineData("Mozilla/5.0 Firefox/120", "DialogIni(424,351,1)", "<body>")]
		public void R16_Dialog_InitialisesThePopupForTheBrowser(string agent, string ini, string body)
		{
			var html = Page(p =>
			{
				Add(p, new Dialog { w = 400, h = 300, zmensovat = true });
				Add(p, new MinWidth { w = 500 });
				Add(p, new ScrlFix());
				Add(p, new JsTag());
				Add(p, new Body());
			}, null, null, "User-Agent: " + agent);
			// The page output begins with the hidden scroll field hsScrlV.
			Assert.StartsWith("<input type=\"hidden\" name=\"hsScrlV\" value=\"0\" />", html);
			Assert.Contains("$(document).ready(function() {\nBetJs.Dialogs." + ini + ";\nBetJs.Dialogs.WindowWidthIni(500);\nBetJs.Controls.ScrlIni();\n});", html);
			Assert.EndsWith(body + "</body>", html);
			// After the page, the response carries no-cache headers, read from the static context
			// of the last request.
			Assert.Equal(("no-store, no-cache, must-revalidate", "no-cache"), (ctx.Response.Headers["Cache-Control"], ctx.Response.Headers["Pragma"]));
		}

		[Fact]
		public void R17_Regions_ReceiveTheirContents()
		{
			var html = Page(p =>
			{
				Add(p, new Region { ID = "main", tag = "main" });
				Add(p, new LiteralControl("|"));
				// forRegion "MAIN" matches the Region "main" regardless of case, and the content
				// goes to the region's place, ahead of the "|" that comes before it in the tree.
				Add(p, new Content { forRegion = "MAIN" }).Controls.Add(new LiteralControl("obsah"));
			});
			Assert.Equal("<main>obsah</main>|", html);
			// Two regions whose ids differ only in case throw RegionContentException.
			Assert.IsType<RegionContentException>(Fails(p => { Add(p, new Region { ID = "r" }); Add(p, new Region { ID = "R" }); }));
			// Content for a region that does not exist fails with a message naming it between
			// asterisks.
			Assert.Contains("*jinam*", Fails(p => { Add(p, new Region { ID = "r" }); Add(p, new Content { forRegion = "jinam" }); }).Message);
		}

		[Fact]
		public void R18_ExcelExport_HtmlTableWithExcelNumberFormats()
		{
			// The style file is written into a temp app directory, which Page then uses as its
			// root, so ExcelStyle can find "AppBase/css/excel.css" and copy its text "td{}".
			string dir = Web.TempDir();
			Directory.CreateDirectory(Path.Combine(dir, "AppBase/css"));
			File.WriteAllText(Path.Combine(dir, "AppBase/css/excel.css"), "td{}");
			var data = new[] { new { C = 1234.5m, D = 90, T = new DateTime(2024, 2, 1), P = 0.125m, S = "007" } };
			var html = Page(p =>
			{
				// The fileName extension is replaced: "report.txt" is sent as "report.xls".
				var ex = Add(p, new Bet.AppBase.UI.ExcelExport { fileName = "report.txt" });
				ex.Controls.Add(new ExcelStyle());
				ex.Controls.Add(new SimpleRepeater
				{
					ID = "rp", DataSource = data,
					Item = Tpl(() => new ExcelItem { Field = "C", format = ExcelItem.ExFormats.Cena },
						() => new ExcelItem { Field = "D", format = ExcelItem.ExFormats.Doba },
						() => new ExcelItem { Field = "T", format = ExcelItem.ExFormats.Datum },
						() => new ExcelItem { Field = "P", format = ExcelItem.ExFormats.ProcentoC1 },
						() => new ExcelItem { Field = "S", format = ExcelItem.ExFormats.Text })
				});
			}, null, dir);
			// The export sends an attachment download instead of a normal page.
			Assert.Equal(("attachment; filename=report.xls", "application/octet-stream"), (ctx.Response.Headers["Content-Disposition"], ctx.Response.ContentType));
			// x:num carries the raw value with a dot while the cell text follows the Czech
			// culture: 90 minutes is 90/1440 = 0.0625 of a day, 1.2.2024 is the day number 45323
			// and 0.125 shows as "12,5%". The Text item "007" gets no x:num, only a text number
			// format.
			Assert.Equal("\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\"\n   SYSTEM \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\n"
				+ "<html xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\"><style media=\"all\" type=\"text/css\">\ntd{}</style>\n"
				+ "<td x:num=\"1234.5\" style=\"mso-number-format:Standard\">1\u00a0234,50</td><td x:num=\"0.0625\" style=\"mso-number-format:\\[h\\]\\:mm\">1:30</td>"
				+ "<td x:num=\"45323\" style=\"mso-number-format:'Short Date'\">1.2.2024</td><td x:num=\"0.125\" style=\"mso-number-format:'0\\.0%'\">12,5%</td>"
				+ "<td style=\"mso-number-format:'\\@'\">007</td></html>", html);
		}

		[Fact]
		public void R19_ExcelUI_SpreadsheetMLWorkbook()
		{
			string dir = Web.TempDir();
			// Style with href "/styles.xml" reads this file from the app directory and copies it
			// into the workbook as is.
			File.WriteAllText(Path.Combine(dir, "styles.xml"), "<Style ss:ID=\"text\"/>");
			// The second row holds a newline in the text, a zero price, a date in 1800 and zero
			// minutes, each written differently from the first row.
			var data = new Col(new { N = "a<b", C = 12.5m, D = new DateTime(2024, 2, 1), M = 90 }, new { N = "x\ny", C = 0m, D = new DateTime(1800, 1, 1), M = 0 });
			var html = Page(p =>
			{
				var ex = Add(p, new Ex.ExcelExport { fileName = "data.xml" });
				ex.Controls.Add(new Ex.Style { href = "/styles.xml" });
				var t = Add(Add(ex, new Ex.Worksheet { name = "List 1", colorIdx = 3 }), new Ex.Table());
				t.Controls.Add(new Ex.Column { width = 50.5, index = 2 });
				t.Controls.Add(new SimpleRepeater
				{
					ID = "rp", DataSource = data,
					Item = Tpl(() =>
					{
						var r = new Ex.Row { height = 12.5 };
						// colspan 2 is written as ss:MergeAcross="1", the number of extra cells
						// merged.
						r.Controls.Add(new Ex.Item { field = "N", colspan = 2 });
						// A zero price with nula set becomes the string "-" with style right
						// instead of a number.
						r.Controls.Add(new Ex.Item { field = "C", format = Ex.Item.ExFormats.Cena, nula = "-" });
						r.Controls.Add(new Ex.Item { field = "D" });
						r.Controls.Add(new Ex.Item { field = "M", format = Ex.Item.ExFormats.Doba });
						return r;
					}),
					Footer = Tpl(() => { var r = new Ex.Row(); r.Controls.Add(new Ex.Text { text = "Celkem", colspan = 2 }); r.Controls.Add(new Ex.Sum()); return r; })
				});
			}, null, dir);
			Assert.Equal("attachment; filename=data.xml", ctx.Response.Headers["Content-Disposition"]);
			// Text with a newline gets style textZlom and &#10;; the 1800 date is written as the
			// string "1/1/1800"; durations go out as a time after 1899-12-31 (90 minutes gives
			// T01:30:00); the footer Sum writes a formula over the two data rows above it,
			// R[-2]C:R[-1]C.
			Assert.Equal("<?xml version=\"1.0\"?>\n<?mso-application progid=\"Excel.Sheet\"?>\n<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\"\n"
				+ " xmlns:o=\"urn:schemas-microsoft-com:office:office\"\n xmlns:x=\"urn:schemas-microsoft-com:office:excel\"\n"
				+ " xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"\n xmlns:html=\"http://www.w3.org/TR/REC-html40\">"
				+ "<Style ss:ID=\"text\"/><Worksheet ss:Name=\"List 1\"><WorksheetOptions xmlns=\"urn:schemas-microsoft-com:office:excel\"><TabColorIndex>3</TabColorIndex></WorksheetOptions>"
				+ "<Table><Column ss:Width=\"50.5\" ss:Index=\"2\" /><Row ss:Height=\"12.5\"><Cell ss:StyleID=\"text\" ss:MergeAcross=\"1\"><Data ss:Type=\"String\">a&lt;b</Data></Cell>"
				+ "<Cell ss:StyleID=\"descislo2\"><Data ss:Type=\"Number\">12.5</Data></Cell><Cell ss:StyleID=\"datum2\"><Data ss:Type=\"DateTime\">2024-02-01</Data></Cell>"
				+ "<Cell ss:StyleID=\"doba\"><Data ss:Type=\"DateTime\">1899-12-31T01:30:00</Data></Cell></Row>"
				+ "<Row ss:Height=\"12.5\"><Cell ss:StyleID=\"textZlom\" ss:MergeAcross=\"1\"><Data ss:Type=\"String\">x&#10;y</Data></Cell>"
				+ "<Cell ss:StyleID=\"right\"><Data ss:Type=\"String\">-</Data></Cell><Cell ss:StyleID=\"text\"><Data ss:Type=\"String\">1/1/1800</Data></Cell>"
				+ "<Cell ss:StyleID=\"doba\"><Data ss:Type=\"DateTime\">1899-12-31T00:00:00</Data></Cell></Row>"
				+ "<Row><Cell ss:MergeAcross=\"1\"><Data ss:Type=\"String\">Celkem</Data></Cell><Cell ss:StyleID=\"text\" ss:Formula=\"=SUM(R[-2]C:R[-1]C)\"><Data ss:Type=\"String\"></Data></Cell></Row>"
				+ "</Table></Worksheet></Workbook>", html);
		}

		[Fact]
		public void R18_R19_StyleFiles_DefaultsReadMissingNamedInTheError()
		{
			// Without href, Ex.Style writes its own default styles, including descislo2 used for
			// prices.
			string styles = Page(p => Add(p, new Ex.Style()));
			Assert.Contains("<Styles>\n<!--", styles);
			Assert.Contains("<Style ss:ID=\"descislo2\"><NumberFormat ss:Format=\"#,##0.00\" /></Style>", styles);
			// A missing CSS file fails with a message naming the control and the href attribute; a
			// missing XML style file throws ControlAttributeException.
			Assert.Contains("(control ExcelStyle, atribut href)", Fails(p => Add(p, new ExcelStyle { href = "/none.css" })).Message);
			Assert.IsType<ControlAttributeException>(Fails(p => Add(p, new Ex.Style { href = "/none.xml" })));
		}

		/// <summary>
		/// A text factory that knows only "AppBase/YesNo", answering "yes, no", and returns an
		/// empty string for any other path.
		/// </summary>
		class YesNo : ITextsFactory
		{
			public string Get(string xPath) => GetOpt(xPath);
			public string Get(string xPath, int count) => GetOpt(xPath);
			public string GetOpt(string xPath) => xPath == "AppBase/YesNo" ? "yes, no" : "";
			public string GetOpt(string xPath, int count) => GetOpt(xPath);
		}

		[Fact]
		public void R20_FormatUtils_CzechValuesAndAppTexts()
		{
			var d = new DateTime(2024, 2, 1, 23, 5, 0);
			// Among the expected values: 570 minutes print as "9:30", -255 as "-4:15", 90 as "1,5"
			// hours, 3 and 5 days take the Czech plural forms "dny" and "dní", midnight of 2.2.
			// with the second argument true prints as "1.2.2024, 24:00", and the period 1.2–4.2
			// shows 1.2 to 3.2 with "(3 dny)".
			Assert.Equal(new[] { "čt 1.2.2024, 23:05", "1.2.2024, 23:05", "0:00", "1.2.2024, 24:00", "9:30", "-4:15", "1,5", "3 dny", "5 dní",
				"1\u00a0234,50", "1\u00a0234,50&nbsp;Kč", "-", "12,3", "ano", "?", "Dlouhý...",
				"čt <span class=\"bold\">1.2.2024</span> &ndash; so <span class=\"bold\">3.2.2024</span>&nbsp;&nbsp;(3 dny)", "od čt <span class=\"bold\">1.2.2024</span>" }, new[]
			{
				FormatUtils.Format(d, Formats.DatumCasDlouhy), FormatUtils.Format(d, Formats.Auto), FormatUtils.Format(new DateTime(2024, 2, 2), Formats.Cas),
				FormatUtils.DatumCas(new DateTime(2024, 2, 2), true), FormatUtils.Format(570, Formats.Doba), FormatUtils.Format(-255, Formats.Doba),
				FormatUtils.Format(90, Formats.DobaDec1), FormatUtils.Format(3, Formats.PocetDni), FormatUtils.Format(5, Formats.PocetDni),
				FormatUtils.Format(1234.5m, Formats.Auto), FormatUtils.Format(1234.5m, Formats.CenaKc), FormatUtils.Format(0m, Formats.Cena, "-"),
				FormatUtils.Format(0.1234m, Formats.Procento), FormatUtils.Format(true, Formats.Auto), FormatUtils.Format(null, Formats.Cena, "?"),
				FormatUtils.ZkratText("Dlouhý text se zkrátí", 12), FormatUtils.ObdobiHtml(new DateTime(2024, 2, 1), new DateTime(2024, 2, 4)),
				FormatUtils.ObdobiHtml(new Obdobi(new DateTime(2024, 2, 1), new DateTime(2024, 3, 1), Obdobi.ZpusobOmezeni.OdDne, Obdobi.Jednotka.Den)),
			});
			// Installed only for this test; Dispose puts the captured factory back.
			Tf.SetValue(null, new YesNo());
			// AnoNe(false) takes the part after the comma of "yes, no", so it gives "no".
			Assert.Equal("no", FormatUtils.AnoNe(false));
		}

		[Fact]
		public void R21_PageAndHttpUtils()
		{
			string[] r = null;
			Page(p => OnLoad(p, () =>
			{
				var ajax = PageUtils.IsAjax;
				PageUtils.Expires();
				PageUtils.Expires();
				// Reads the request cookie "old" before a response cookie of the same name is
				// added.
				var old = CookieUtils.CookieValue("c");
				p.Page.Response.Cookies.Add(new HttpCookie("c", "new"));
				// After the response cookie is added, CookieValue gives "new"; a cookie in neither
				// gives null. GetRequestBody returns the posted body as sent.
				r = new[] { ajax.ToString(), HttpUtils.GetRequestBody(), old, CookieUtils.CookieValue("c"), CookieUtils.CookieValue("x") };
			}), "a=1&b=2", null, "Cookie: c=old");
			Assert.Equal(new[] { "False", "a=1&b=2", "old", "new", null }, r);
			Assert.Equal(new[] { "no-cache" }, ctx.Response.Headers.GetValues("Pragma"));
			// A path starting with the app path "/app", in any case, takes the casing of the
			// current URL, giving "/APP/x.aspx"; a path outside the app is returned unchanged.
			Assert.Equal("/APP/x.aspx", UrlUtils.AdjustAppPath("/App/x.aspx", "/app", "/APP/y.aspx"));
			Assert.Equal("/Jinam/x.aspx", UrlUtils.AdjustAppPath("/Jinam/x.aspx", "/app", "/APP/y.aspx"));
		}
	}
}

namespace ASP
{
	// A page as the ASP.NET compiler makes it (namespace ASP): ControlUtils.AspContainer looks for it.
	class rhymix_aspx : System.Web.UI.Page
	{
		/// <summary>
		/// The tests' build callback, run on the page itself.
		/// </summary>
		readonly Action<System.Web.UI.Page> build;
		/// <summary>
		/// The tests pass an Action&lt;Control&gt;, which converts to Action&lt;Page&gt; through
		/// delegate contravariance.
		/// </summary>
		public rhymix_aspx(Action<System.Web.UI.Page> build) { this.build = build; }
		/// <summary>
		/// FrameworkInitialize runs at the start of ProcessRequest, before Init, so controls added
		/// here take part in every phase, including ViewState loading and postback data on a POST.
		/// </summary>
		protected override void FrameworkInitialize()
		{
			base.FrameworkInitialize();
			build(this);
		}
	}
}
