/*
 * Renders the sample site's pages, masters and controls from their markup over data filled in by
 * Site, and checks fragments of the HTML, JSON, sitemap and Excel output. Site starts the CMS and
 * fills home, contacts, one author, twelve news items, a three-page tree and the user jana. Tests
 * request pages with Cms.Page and read the last response through HttpContext.Current. Post replays
 * a form from its hidden fields, and Login keeps the cookie header for later requests. For the
 * contact form, a local listener stands in for reCAPTCHA, and Runtime points runtime.config at it
 * and at a local SMTP port.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml;
using Bet.JellyPot;
using Bet.JellyPot.Admin;
using Bet.JellyPot.CmsFieldTypes;
using Xunit;

namespace JellyPot.Tests
{
	/// <summary>
	/// The sample site of web/ (pages, masters, controls) built from its markup over data filled through the program's API.
	/// </summary>
	public class PageControlTests : IDisposable
	{
		public void Dispose()
		{
			Cms.Stop();
		}

		/// <summary>
		/// Every collection, field value and Sid lookup in these tests uses this cs instance.
		/// </summary>
		static readonly Language Cs = new Language("cs");

		/// <summary>
		/// News item i is dated 1 January 2024 plus 5·i days, so item 1 falls on 6 January and item
		/// 12 on 1 March, 2024 being a leap year. Its views are i·10, so item 12 has 120, the
		/// number the Excel export shows. Only item 12 gets the author.
		/// </summary>
		static void Site(Action<string> edit = null)
		{
			Cms.Start(edit);
			Cms.Request();
			Variable home = Variable.Get("home");
			home.SetFieldValue(Cs, "title", "Vítejte");
			home.SetFieldValue(new Language("en"), "title", "Welcome");
			home.SetFieldValue(Cs, "body", "<p>Úvod</p>");
			string jpg = Path.Combine(Cms.AppDir, "photo.jpg");
			// home.photo is a 400×300 JPEG; U3 expects a 160×120 thumb, keeping its 4:3 ratio.
			using (Bitmap b = new Bitmap(400, 300)) b.Save(jpg, ImageFormat.Jpeg);
			home.SetFieldValue(Cs, "photo", ImgDiscUtils.SaveImg("home", "photo", jpg, "photo.jpg", "Foto").ToString());
			home.Save();
			Variable ct = Variable.Get("contacts");
			ct.SetFieldValue(Cs, "web", "www.example.com");
			ct.SetFieldValue(Cs, "email", "info@example.com");
			// The tab and newline split the hours into table cells and rows, as U1 checks with Po
			// and 9–17.
			ct.SetFieldValue(Cs, "hours", "Po\t9–17\nSo\t9–12");
			ct.SetFieldValue(Cs, "openFrom", DateType.Encode(new DateTime(2024, 5, 1)));
			string pdf = Path.Combine(Cms.AppDir, "leaflet.pdf");
			File.WriteAllText(pdf, "%PDF-1.4");
			ct.SetFieldValue(Cs, "leaflet", FileDiscUtils.SaveFile("contacts", "leaflet", pdf, "Leták").ToString());
			ct.Save();
			Collection authors = Collection.Get(Cs, "authors");
			Variable a = authors.GetEmptyVariable(Cs);
			a.SetFieldValue(Cs, "name", "Jana Nová");
			int author = authors.Add(a);
			Collection news = Collection.Get(Cs, "news");
			for (int i = 1; i <= 12; i++)
			{
				Variable v = news.GetEmptyVariable(Cs);
				v.SetFieldValue(Cs, "title", "Zpráva " + i);
				v.SetFieldValue(Cs, "date", DateType.Encode(new DateTime(2024, 1, 1).AddDays(i * 5)));
				v.SetFieldValue(Cs, "views", (i * 10).ToString());
				if (i == 12) v.SetFieldValue(Cs, "author", VarIdUtils.CodeInt(author));
				news.Add(v);
			}
			Collection pages = Collection.Get(Cs, "pages");
			// -1 adds a root page. Historie goes under O nás, and Kontakt is a second root, which
			// gives U5 its nested menu.
			int about = pages.Add(Page(pages, "O nás"), -1);
			pages.Add(Page(pages, "Historie"), about);
			pages.Add(Page(pages, "Kontakt"), -1);
			// jana belongs to the members group, which the secure page and regions check in U9 and
			// U10.
			UserDbUtils.AddUser("jana", "tajne", UserAccess.Allowed, Rights.None, new[] { "members" });
			LoginUtils.IsUsers(true);
		}

		static Variable Page(Collection pages, string title)
		{
			Variable v = pages.GetEmptyVariable(Cs);
			v.SetFieldValue(Cs, "title", title);
			return v;
		}

		/// <summary>
		/// Returns the coded id of the item at idx in the collection's default order. News lists
		/// the newest first, so index 0 is Zpráva 12 and index 5 is Zpráva 7.
		/// </summary>
		static string Sid(string col, int idx)
		{
			return VarIdUtils.CodeInt(Collection.Get(Cs, col)[idx].id);
		}

		static HttpResponse Response { get { return HttpContext.Current.Response; } }

		/// <summary>
		/// Posts the form of a page got before (its hidden fields) with the fields given; a "$x" key stands for the field whose name ends with x.
		/// </summary>
		static string Post(string page, string query, string got, string fields, params string[] headers)
		{
			// Only hidden inputs whose attributes come exactly in the order type, name, id, value,
			// and whose names start with two underscores, are carried over; the values are
			// URL-escaped.
			string form = string.Join("&", Regex.Matches(got, "<input type=\"hidden\" name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"").Cast<Match>()
				.Select(m => m.Groups[1].Value + "=" + Uri.EscapeDataString(m.Groups[2].Value)));
			// For example, $btLogin becomes the full generated name that ends with btLogin. If no
			// name matches, the key comes out empty.
			fields = Regex.Replace(fields, @"\$(\w+)", m => Uri.EscapeDataString(Regex.Match(got, "name=\"([^\"]*" + m.Groups[1].Value + ")\"").Groups[1].Value));
			return Cms.Page(page, query, form + "&" + fields, headers);
		}

		/// <summary>
		/// Builds a Cookie request header from all cookies set by the last response, which Login
		/// and later requests send back.
		/// </summary>
		static string Cookies()
		{
			HttpCookieCollection c = Response.Cookies;
			return "Cookie: " + string.Join("; ", c.AllKeys.Select(k => k + "=" + c[k].Value));
		}

		static string Login()
		{
			// The login page is fetched first so that its hidden form state can be posted back
			// with the credentials.
			Post("login.aspx", "", Cms.Page("login.aspx"), "txLogin=jana&txPwd=tajne&$btLogin=x");
			return Cookies();
		}

		[Fact]
		public void U1_Home_FieldValuesAndTexts()
		{
			Site();
			string html = Cms.Page("home.aspx");
			Assert.Contains("<title>Ukázkový web</title>", html);
			Assert.Contains("<h1>Vítejte</h1>", html);
			Assert.Contains("<div class=\"body\"><p>Úvod</p></div>", html);
			Assert.Contains("var newsLabel = 'Zprávy';", html);
			Assert.Contains("<td class=\"col1\">Po</td><td class=\"col2\">9–17</td>", html);
			Assert.Contains("<input type=\"submit\" name=\"sfb\" value=\"Hledej\"", html);
			Assert.Contains("Ukázkový web JellyPot</a>", html);
		}

		[Fact]
		public void SiteCulture_APriceShownInCzechIsReadBack()
		{
			Site(d => File.WriteAllText(Path.Combine(d, "price.aspx"), "<%@ Page Language=\"C#\" %><script runat=\"server\">protected void Page_Load(object s, EventArgs e) { if (!IsPostBack) ce.Value = 1234.5m; }</script>"
				+ "<form runat=\"server\"><ab:Cena ID=\"ce\" runat=\"server\" /><p><%= IsPostBack && ce.isValid && ce.Value == 1234.5m %></p></form>"));
			string html = Cms.Page("price.aspx");
			// The cs-CZ culture shows 1234.5 with a no-break space as the group separator and a
			// comma with two decimals. Posting that text back must parse to the same value.
			string shown = Regex.Match(html, "name=\"ce\" value=\"([^\"]*)\"").Groups[1].Value;
			Assert.Equal("1\u00a0234,50", shown);
			Assert.Contains("<p>True</p>", Post("price.aspx", "", html, "ce=" + Uri.EscapeDataString(shown)));
		}

		[Fact]
		public void U2_Home_LinksFromHrefsAndFields()
		{
			Site();
			string html = Cms.Page("home.aspx");
			Assert.Contains("<li class=\"active\"><a href=\"/home.aspx\">", html);
			Assert.Contains("<li><a href=\"/news.aspx\">Zprávy</a></li>", html);
			Assert.Contains("<a target=\"_blank\" href=\"http://www.example.com\">http://www.example.com</a>", html);
			Assert.Contains("<a href=\"mailto:info@example.com\">info@example.com</a>", html);
			Assert.Matches("<a href=\"/admin/fileGet.aspx\\?f=\\w+\"><img src=\"/admin/AppLibs/fileIcons/fileIcons16/\\w+\\.\\w+\"[^>]*/>Leták</a>", html);
			Assert.Contains("<a href=\"/page.aspx?r=" + Sid("pages", 0) + "\">O nás</a>", html);
			Assert.Contains("<form method=\"get\" action=\"/search.aspx\">", html);
			Assert.Contains("<iframe height=\"200\" src=\"/news.aspx\" width=\"300\"></iframe>", html);
		}

		[Fact]
		public void U3_Home_ImageSizesAndLightbox()
		{
			Site();
			string html = Cms.Page("home.aspx");
			Assert.Contains("<a class=\"fancybox\" href=\"/upItems/imgs/photo_big.jpg\"><img alt=\"\" width=\"160\" height=\"120\" src=\"/upItems/imgs/photo_thumb.jpg\" /></a>", html);
			Assert.Contains("/AppLibs/FancyBox/jquery.fancybox-1.3.4.pack.js", html);
			Assert.True(File.Exists(Path.Combine(Cms.AppDir, "upItems/imgs/photo_thumb.jpg")));
			Variable home = Variable.Get("home");
			// A shorter item size is expected here: 138×104 is 4:3 with the height rounded from
			// 103.5.
			string item = ImgItemFormat.Parse(home.varType, "{photo}|{title}").CreateItem(Cs, home, "f", 0, false);
			Assert.Contains("<p class=\"imgPopis\">Vítejte</p>", item);
			Assert.Contains("width=\"138\" height=\"104\"", item);
		}

		[Fact]
		public void U4_News_ListPagedCountedAndGroupedByMonth()
		{
			Site();
			// p0 counts from zero, so 1 is the second page of five items. The pager links page 1
			// without p0 and page 3 with p0=2.
			string html = Cms.Page("news.aspx", "p0=1");
			Assert.Contains("<p class=\"count\">5+</p>", html);
			Assert.Contains("<li><a href=\"/article.aspx?r=" + Sid("news", 5) + "\">Zpráva 7</a> <span class=\"date\">5/2/2024</span>", html);
			Assert.Equal(5, Regex.Matches(Regex.Match(html, "<ul class=\"news\">.*?</ul>").Value, "<li>").Count);
			Assert.Contains("<span class=\"ref\">" + Sid("news", 5) + "</span>", html);
			Assert.Contains("<a href=\"/news.aspx\">&lt;</a><a href=\"/news.aspx\">1</a> <b>2</b> <a href=\"/news.aspx?p0=2\">3</a><a href=\"/news.aspx?p0=2\">&gt;</a>", html);
			// Items are grouped by month, newest first: Zpráva 12 alone in March, then February
			// from Zpráva 11 down.
			Assert.Contains("<h3>březen 2024</h3><ul><li>Zpráva 12</li></ul><h3>únor 2024</h3><ul><li>Zpráva 11</li>", html);
			Assert.Contains("1/5/2024", Cms.Page("home.aspx"));
		}

		[Fact]
		public void U4_RepeaterOrder_DoesNotLeakIntoTheCollectionsDefaultOrder()
		{
			Site(d => File.WriteAllText(Path.Combine(d, "byViews.aspx"), "<%@ Page Language=\"C#\" %><JPC:Repeater runat=\"server\" source=\"news\" order=\"views\"><Item><JPC:Item runat=\"server\" field=\".title\" />;</Item></JPC:Repeater>"));
			// The repeater sorts by views ascending, which starts with items 1 and 2. news.aspx
			// must still list item 12 first afterwards.
			Assert.StartsWith("Zpráva 1;Zpráva 2;", Cms.Page("byViews.aspx"));
			Assert.Contains("<ul class=\"news\"><li><a href=\"/article.aspx?r=" + Sid("news", 0) + "\">Zpráva 12</a>", Cms.Page("news.aspx"));
		}

		[Fact]
		public void U4_Pager_PageOutOfRange_ShowsTheLastPage()
		{
			Site();
			// Twelve items at five per page make pages of 5, 5 and 2, so p0=99 shows page 3 with
			// Zpráva 2 and 1; Zpráva 3 is on page 2.
			string html = Cms.Page("news.aspx", "p0=99");
			Assert.Contains("<b>3</b><span>&gt;</span>", html);
			Assert.Contains(">Zpráva 1</a>", html);
			Assert.DoesNotContain(">Zpráva 3</a>", html);
		}

		[Fact]
		public void U5_Master_TreeMenuOfPages()
		{
			Site();
			string html = Cms.Page("page.aspx", "r=" + Sid("pages", 1));
			Assert.Matches("<ul><li>\\s*<a href=\"/page.aspx\\?r=\\w+\">O nás</a><ul><li>\\s*<a href=\"/page.aspx\\?r=\\w+\">Historie</a></li></ul>\\s*</li>\\s*<li><a href=\"/page.aspx\\?r=\\w+\">Kontakt</a></li></ul>", html);
			Assert.Contains("<h1>Historie</h1>", html);
		}

		[Fact]
		public void U6_Article_IfShowsTheAuthorOnlyWhenSet()
		{
			Site();
			Assert.Contains("<p class=\"author\">Jana Nová</p>", Cms.Page("article.aspx", "r=" + Sid("news", 0)));
			string html = Cms.Page("article.aspx", "r=" + Sid("news", 1));
			Assert.Contains("<h1>Zpráva 11</h1>", html);
			Assert.DoesNotContain("author", html);
		}

		[Fact]
		public void U6_Container_WithoutItsVariable_Throws()
		{
			Site();
			// Without r, article.aspx has no variable to show; the CmsVariableNameException comes
			// out wrapped in an HttpException.
			Exception e = Assert.ThrowsAny<HttpException>(() => Cms.Page("article.aspx")).GetBaseException();
			Assert.IsType<CmsVariableNameException>(e);
		}

		[Fact]
		public void U7_LangSelector_LinksTheOtherLanguage()
		{
			Site();
			// The selector keeps the current path and query and adds the en/ prefix for the other
			// language.
			Assert.Contains("<div class=\"langs\"><span>Česky</span> | <a href=\"/en/news.aspx?p0=1\">English</a></div>", Cms.Page("news.aspx", "p0=1"));
			string html = Cms.Page("en/home.aspx");
			Assert.Contains("<div class=\"langs\"><a href=\"/home.aspx\">Česky</a> | <span>English</span></div>", html);
			Assert.Contains("<h1>Welcome</h1>", html);
			Assert.Contains("<li><a href=\"/en/news.aspx\">News</a></li>", html);
			Assert.Contains("Česky: Vítejte", html);
		}

		[Fact]
		public void U8_Search_FormResultsCountAndPaging()
		{
			Site();
			// The search form redirects to search.aspx with the phrase UTF-8 escaped in lowercase
			// hex.
			Post("home.aspx", "", Cms.Page("home.aspx"), "sfi=Zpráva&sfb=Hledej");
			Assert.Equal("/search.aspx?sq=Zpr%c3%a1va", Response.RedirectLocation);
			string html = Cms.Page("search.aspx", "sq=Zpr%C3%A1va");
			Assert.Contains("<p>Na dotaz „Zpr&#225;va“ bylo nalezeno 12 záznamů.</p>", html);
			// All twelve news titles match the phrase, and the first result page lists five of
			// them.
			Assert.Equal(5, Regex.Matches(html, "<li><a href=\"/default.aspx\\?r=\\w+\">Zpráva \\d+</a></li>").Count);
			Assert.Contains("<input type=\"text\" name=\"sq\" class=\"searchInput\" value=\"Zpráva\" />", html);
			Assert.Contains("<span class=\"prev\">&lt;</span><span class=\"selected\">1</span> | <a href=\"/search.aspx?sq=Zpr%c3%a1va&amp;p0=1\">2</a> | <a href=\"/search.aspx?sq=Zpr%c3%a1va&amp;p0=2\">3</a><a class=\"next\" href=\"/search.aspx?sq=Zpr%c3%a1va&amp;p0=1\">&gt;</a>", html);
		}

		[Theory]
		[InlineData("search.aspx", "<p>Na dotaz \"<span class=\"searchPhrase\">xyz</span>\" nebyl nalezen <span class=\"searchCount\">žádný</span> záznam.</p>")]
		[InlineData("en/search.aspx", "<p>There was found <span class=\"searchCount\">no result</span> for \"<span class=\"searchPhrase\">xyz</span>\".</p>")]
		public void U8_Search_NothingFound(string page, string text)
		{
			Site();
			Assert.Contains(text, Cms.Page(page, "sq=xyz"));
		}

		[Fact]
		public void U9_SecurePageAndRegions_ByVisitorGroup()
		{
			Site();
			string html = Cms.Page("home.aspx");
			Assert.Contains("<a href=\"/login.aspx\">Přihlásit</a>", html);
			Assert.DoesNotContain("/members.aspx", html);
			Cms.Page("members.aspx");
			Assert.Equal("/login.aspx?wiredirpath=%2fmembers.aspx", Response.RedirectLocation);
			// Before login, the JSON leaves out the members-only email, while after login in U9 it
			// includes it.
			Assert.DoesNotContain("email", Cms.Page("news.json.aspx", "ajax=news"));
			string cookie = Login();
			html = Cms.Page("home.aspx", "", null, cookie);
			Assert.Contains("<a href=\"/members.aspx\">jana</a> <a href=\"/home.aspx?wiaction=logoff\">Odhlásit</a>", html);
			Assert.DoesNotContain("/login.aspx", html);
			html = Cms.Page("members.aspx", "", null, cookie);
			Assert.Null(Response.RedirectLocation);
			Assert.Contains("<h1>Vítejte v sekci pro členy, jana</h1>", html);
			Assert.Contains("\"email\": \"info@example.com\"", Cms.Page("news.json.aspx", "ajax=news", null, cookie));
		}

		[Fact]
		public void U10_LoginForm_LogsInRedirectsAndLogsOff()
		{
			Site();
			string got = Cms.Page("login.aspx", "wiredirpath=%2fmembers.aspx");
			Assert.Contains("<input name=\"txPwd\" type=\"password\" />", got);
			Assert.DoesNotContain("class=\"err\"", got);
			Assert.Contains("<p class=\"err\">Špatné jméno nebo heslo.</p>", Post("login.aspx", "wiredirpath=%2fmembers.aspx", got, "txLogin=jana&txPwd=zle&$btLogin=x"));
			Post("login.aspx", "wiredirpath=%2fmembers.aspx", got, "txLogin=jana&txPwd=tajne&$btLogin=x");
			Assert.Equal("/members.aspx", Response.RedirectLocation);
			string cookie = Cookies();
			// When the user is logged in, the login control shows the name and a log-off button in
			// place of the form.
			Assert.Contains("<div class=\"logoff\">\n  jana <input type=\"submit\" name=\"ctl02$login$btLogoff\" value=\"Odhlásit\"", Cms.Page("login.aspx", "", null, cookie));
			// The wiaction=logoff query logs the user off and redirects to the same page without
			// it.
			Cms.Page("home.aspx", "wiaction=logoff", null, cookie);
			Assert.Equal("/home.aspx", Response.RedirectLocation);
		}

		[Fact]
		public void U11_JsonEndpoint()
		{
			Site();
			string json = Cms.Page("news.json.aspx", "ajax=news");
			Assert.Equal("application/json", Response.ContentType);
			// Only the text up to the first closing brace at the start of a line is compared.
			json = json.Substring(0, json.IndexOf("\n}") + 2);
			Assert.StartsWith("{\n  \"news\": {\n    \"title\": \"Vítejte\",\n    \"news\": [\n      {\n        \"title\": \"Zpráva 12\",\n        \"date\": \"1/3/2024\"\n      },", json);
			// The JSON holds three news titles, each starting with Zpráva.
			Assert.Equal(3, Regex.Matches(json, "\"title\": \"Zpráva").Count);
			Assert.Contains("\"authors\": [\n      \"Jana Nová\"\n    ],", json);
			Assert.Contains("\"site\": {\n      \"menu\": \"<a href=\\\"/news.aspx\\\">news</a>\"\n    }", json);
			Assert.DoesNotContain("\"news\"", Cms.Page("news.json.aspx"));
		}

		/// <summary>
		/// The reCAPTCHA verify service as a local listener: success for the token "good".
		/// </summary>
		sealed class Captcha : IDisposable
		{
			readonly HttpListener _l = new HttpListener();
			public readonly string Url;

			/// <summary>
			/// Listens on a free local port and answers each request on a background thread with
			/// success only when the posted body contains response=good. Dispose closes the
			/// listener, GetContext then throws, and the empty catch ends the thread.
			/// </summary>
			public Captcha()
			{
				Url = "http://127.0.0.1:" + Smtp.FreePort() + "/siteverify";
				_l.Prefixes.Add(Url + "/");
				_l.Start();
				new Thread(() =>
				{
					try
					{
						while (true)
						{
							HttpListenerContext c = _l.GetContext();
							string body = new StreamReader(c.Request.InputStream).ReadToEnd();
							byte[] b = System.Text.Encoding.UTF8.GetBytes("{ \"success\": " + (body.Contains("response=good") ? "true" : "false") + " }");
							c.Response.OutputStream.Write(b, 0, b.Length);
							c.Response.Close();
						}
					}
					catch (Exception) { }
				}) { IsBackground = true }.Start();
			}

			public void Dispose()
			{
				_l.Close();
			}
		}

		/// <summary>
		/// Swaps the sample config's SMTP port 2525 and its local verify URL for the test's own; if
		/// either text is missing, that setting stays unchanged.
		/// </summary>
		static void Runtime(string dir, int smtp, string captcha)
		{
			string p = Path.Combine(dir, "runtime.config");
			File.WriteAllText(p, File.ReadAllText(p).Replace("port=\"2525\"", "port=\"" + smtp + "\"")
				.Replace("http://127.0.0.1:8090/recaptcha/api/siteverify", captcha));
		}

		[Fact]
		public void U12_ContactForm_SendsTheMail()
		{
			int port = Smtp.FreePort();
			using (Smtp smtp = new Smtp(port))
			using (Captcha captcha = new Captcha())
			{
				Site(d => Runtime(d, port, captcha.Url));
				string got = Cms.Page("contact.aspx");
				Assert.Contains("<div class=\"g-recaptcha\" data-sitekey=\"test-site-key\" data-size=\"invisible\"", got.Replace(Regex.Match(got, "data-callback=\"\\w+\" ").Value, ""));
				Assert.Contains("<input type=\"button\" name=\"contactForm\" onclick=\"BetJs.Jelly.GReCaptcha.Chalenge('contactForm');\" value=\"Odeslat\" />", got);
				string html = Post("contact.aspx", "", got, "name=Jana&email=jana%40example.com&message=Dobr%C3%BD+den&contactForm=good");
				Assert.Contains("<p class=\"sent\">Děkujeme, zpráva byla odeslána.</p>", html);
				// The mail headers and body are checked in quoted-printable form, so é, ý and the
				// subject's diacritics appear as =C3=.. bytes.
				string mail = smtp.WaitFor("END MESSAGE");
				Assert.Contains("From: \"JellyPot\" <web@localhost.localdomain>\nTo: info@localhost.localdomain\n", mail);
				Assert.Contains("Subject: =?utf-8?Q?Zpr=C3=A1va=20z=20kontaktn=C3=ADho=20formul=C3=A1=C5=99e=20od=20Jana?=", mail);
				Assert.Contains("Jm=C3=A9no: Jana\nE-mail: jana@example.com\n\nDobr=C3=BD den", mail);
				// Besides being mailed, the message is saved as the first item of the messages
				// collection.
				Variable m = Collection.Get(Cs, "messages")[0];
				Assert.Equal("jana@example.com", m.GetField("email").Value(Cs));
				Assert.Equal("Dobrý den", m.GetField("message").Value(Cs));
			}
		}

		[Theory]
		[InlineData("name=&email=jana%40example.com&message=Ahoj&contactForm=good", "<li>Vyplňte jméno.</li>")]
		[InlineData("name=Jana&email=jana%40&message=Ahoj&contactForm=good", "<li>Vyplňte platný e-mail.</li>")]
		[InlineData("name=Jana&email=jana%40example.com&message=Ahoj&contactForm=bad", "<li>Ověření reCAPTCHA selhalo.</li>")]
		public void U12_ContactForm_RejectsBadInput(string fields, string error)
		{
			using (Captcha captcha = new Captcha())
			{
				// No SMTP server listens on this port; every case must fail validation before any
				// mail is sent, and no message is saved.
				Site(d => Runtime(d, Smtp.FreePort(), captcha.Url));
				string html = Post("contact.aspx", "", Cms.Page("contact.aspx"), fields);
				Assert.Contains("<ul class=\"errs\">" + error + "</ul>", html);
				Assert.DoesNotContain("class=\"sent\"", html);
				Assert.Equal(0, Collection.Get(Cs, "messages").Count);
			}
		}

		[Fact]
		public void U12_FileJQ_BadMaxSizeNamesItsAttribute()
		{
			Site(d => File.WriteAllText(Path.Combine(d, "upload.aspx"), "<%@ Page Language=\"C#\" %><form runat=\"server\" method=\"post\">"
				+ "<f:EmailForm runat=\"server\" id=\"upForm\" mode=\"CollectionOnly\" targetCollection=\"news\"><Form>"
				+ "<f:FileJQ runat=\"server\" id=\"doc\" targetField=\"doc\" maxSize=\"100000\" /></Form></f:EmailForm></form>"));
			// A maxSize of 100000 is rejected as unreadable, and the error names the control and
			// the attribute.
			Bet.WebUtils.ConfigException e = Assert.IsType<Bet.WebUtils.ConfigException>(Assert.ThrowsAny<HttpException>(() => Cms.Page("upload.aspx")).GetBaseException());
			Assert.Equal(new[] { "Control *FileJQ*, nesrozumitelná hodnota v atributu *maxSize*." }, e.errors);
		}

		[Fact]
		public void U13_Master_ContentPlacedIntoItsRegion()
		{
			Site(d => File.WriteAllText(Path.Combine(d, "nomaster.aspx"),
				"<%@ Page Language=\"C#\" %><JPC:Master runat=\"server\" href=\"/masters/none.ascx\" />"));
			string html = Cms.Page("news.aspx");
			Assert.Matches("(?s)<head>.*</head>\\s*<body>.*<ul class=\"nav\">.*<ul class=\"news\">.*</body>\\s*</html>\\s*$", html);
			// A Master control whose file does not exist fails the page with a message naming the
			// file.
			Exception e = Assert.ThrowsAny<HttpException>(() => Cms.Page("nomaster.aspx")).GetBaseException();
			Assert.Equal("Soubor */masters/none.ascx* odkazovaný controlem Master na disku neexistuje.", e.Message);
		}

		[Fact]
		public void U14_SiteMap_UrlsInEveryLanguage()
		{
			Site();
			XmlDocument x = new XmlDocument();
			x.LoadXml(Cms.Page("sitemap.aspx"));
			XmlNamespaceManager ns = new XmlNamespaceManager(x.NameTable);
			ns.AddNamespace("s", "http://www.sitemaps.org/schemas/sitemap/0.9");
			ns.AddNamespace("x", "http://www.w3.org/1999/xhtml");
			string[] locs = x.SelectNodes("/s:urlset/s:url/s:loc", ns).Cast<XmlNode>().Select(n => n.InnerText).ToArray();
			Assert.Equal(28, locs.Length);
			// Each page URL is followed by its en/ twin. The x-default link of the second URL
			// points back to the cs home.
			Assert.Equal(new[] { "http://127.0.0.1/home.aspx", "http://127.0.0.1/en/home.aspx", "http://127.0.0.1/news.aspx" }, locs.Take(3));
			Assert.Contains("http://127.0.0.1/en/article.aspx?r=" + Sid("news", 0), locs);
			Assert.Equal("http://127.0.0.1/home.aspx", x.SelectSingleNode("/s:urlset/s:url[2]/x:link[@hreflang='x-default']/@href", ns).Value);
			Assert.NotNull(x.SelectSingleNode("/s:urlset/s:url[1]/s:lastmod", ns));
			Assert.Null(x.SelectSingleNode("/s:urlset/s:url[3]/s:lastmod", ns));
		}

		[Fact]
		public void U15_ExcelExport_CellsWithTypes()
		{
			Site();
			string xls = Cms.Page("export.aspx");
			Assert.Equal("attachment; filename=news.xls", Response.Headers["Content-Disposition"]);
			Assert.Contains("<html xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\">", xls);
			// The date 1 March 2024 is written as Excel serial day 45352 with the text 1.3.2024,
			// and the 120 views of item 12 as a number.
			Assert.Contains("<tr><td>Zpráva 12</td><td x:num=\"45352\" style=\"mso-number-format:'Short Date'\">1.3.2024</td><td x:num=\"120\" style=\"mso-number-format:Standard\">120</td></tr>", xls);
			Assert.Equal(12, Regex.Matches(xls, "<tr><td>").Count);
			Assert.Contains(".right { text-align: right; }", xls);

			XmlDocument book = new XmlDocument();
			book.LoadXml(Cms.Page("exportWorkbook.aspx"));
			XmlNamespaceManager ns = new XmlNamespaceManager(book.NameTable);
			ns.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
			Assert.Equal("Zpráva 12|2024-03-01", string.Join("|", book.SelectNodes("//ss:Row[2]/ss:Cell[position() < 3]", ns).Cast<XmlNode>().Select(n => n.InnerText)));
			string[] used = book.SelectNodes("//ss:Cell/@ss:StyleID", ns).Cast<XmlNode>().Select(n => n.Value).Distinct().ToArray();
			// Every style ID used by a cell must be defined in the workbook's Styles section.
			Assert.Equal(new[] { "text", "datum2", "descislo0" }, used);
			Assert.Empty(used.Except(book.SelectNodes("/ss:Workbook/ss:Styles/ss:Style/@ss:ID", ns).Cast<XmlNode>().Select(n => n.Value)));
		}

		[Fact]
		public void U16_Head_ScriptsAndActiveMark()
		{
			Site();
			string html = Cms.Page("news.aspx");
			string head = Regex.Match(html, "(?s)<head>.*</head>").Value;
			Assert.Contains("<script type=\"text/javascript\" src=\"/admin/AppBase/jScripts/jQuery/minified/jquery-", head);
			// siteVars carries the server, the app path and the page's language, which is en on
			// en/ pages.
			Assert.Contains("var siteVars = { server: \"http://127.0.0.1\", appPath: \"\", lang: \"cs\" };", head);
			Assert.Contains("<li class=\"active\"><a href=\"/news.aspx\">Zprávy</a></li>", html);
			Assert.Contains("<li><a href=\"/home.aspx\">", html);
			Assert.Contains("lang: \"en\"", Cms.Page("en/home.aspx"));
		}
	}
}
