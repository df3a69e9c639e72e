using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Reflection;
using Bet.JellyPot;
using Bet.WebUtils;
using Xunit;

namespace JellyPot.Tests
{
	/// <summary>
	/// The administration (jobs D1–D17): pages built from their markup in web/admin, behind the licence check.
	/// </summary>
	public class AdminTests : IDisposable
	{
		/// <summary>
		/// xUnit disposes the test class instance after every test, so Cms.Stop runs once per test,
		/// including failed ones.
		/// </summary>
		public void Dispose()
		{
			Cms.Stop();
		}

		const string Site = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Site xmlns=""urn:jellypot:site"">
  <Project name=""sample"" />
  <Languages><Language name=""cs"" title=""Česky"" culture=""cs-CZ"" /><Language name=""en"" title=""English"" culture=""en-GB"" /></Languages>
  <Types>
    <Type name=""Article"">
      <SimpleText name=""title"" required=""true"" />
      <Text name=""body"" langDepend=""firstValue"" textInterpretation=""jeRest"" />
      <Int name=""visits"" />
      <Decimal name=""price"" />
      <Bool name=""shown"" />
      <Date name=""date"" />
      <DateTime name=""time"" />
      <Reference name=""author"" sourceCol=""authors"" />
      <ReferenceCollection name=""authorList"" sourceCol=""authors"" />
      <Img name=""photo""><Size name=""thumb"" width=""160"" height=""120"" /></Img>
      <SimpleImg name=""logo"" />
      <File name=""doc"" />
      <ImgCollection name=""gallery""><Size name=""thumb"" width=""100"" height=""100"" /></ImgCollection>
      <FileCollection name=""docs"" />
    </Type>
    <Type name=""Author""><SimpleText name=""name"" /></Type>
  </Types>
  <Vars>
    <Var name=""home"" type=""Article"" title=""Úvodní stránka"" />
    <Collection name=""authors"" itemType=""Author"" itemFormat=""{name}"" defaultOrder=""custom"" title=""Autoři"" />
  </Vars>
</Site>";

		/// <summary>Starts the site with the admin test site.config; runtime edits runtime.config's text.</summary>
		static void Start(Func<string, string> runtime = null)
		{
			Cms.Start(d =>
			{
				File.WriteAllText(Path.Combine(d, "site.config"), Site);
				string r = Path.Combine(d, "runtime.config");
				// The runtime function gets the text of the runtime.config already in the
				// directory, and its result replaces it. Without a function the file is left as it
				// is.
				if (runtime != null) File.WriteAllText(r, runtime(File.ReadAllText(r)));
			});
		}

		/// <summary>Adds a user and logs him in through LoginUtils; returns his auth cookie as a request header.</summary>
		static string User(string login, Rights rights)
		{
			// This request gives HttpContext.Current a response. Login below writes the jellyAuth
			// cookie to that response, and it is read back from there.
			Cms.Request("admin/login.aspx");
			UserDbUtils.AddUser(login, "heslo", UserAccess.Allowed, rights, new string[0]);
			LoginUtils.IsUsers(true);
			Assert.True(LoginUtils.Login(login, "heslo"));
			// The "Cookie: " prefix is the header form Cms.Page takes. Multipart strips it again.
			return "Cookie: jellyAuth=" + Response.Cookies["jellyAuth"].Value;
		}

		static Rights Editor
		{
			get { Rights r = Rights.None; r.isEditor = true; return r; }
		}

		static HttpResponse Response
		{
			get { return HttpContext.Current.Response; }
		}

		/// <summary>POST of a page's form as a browser sends it: the state fields of html, then the "name=value" fields.</summary>
		static string Post(string page, string query, string html, string cookie, params string[] fields)
		{
			// State fields go first, then the given fields. Each field is split at its first '=',
			// so a value may itself contain '=': "a=b=c" is sent as "a=b%3dc". Names are sent
			// unencoded. A null cookie sends no header.
			return Cms.Page(page, query, string.Join("&", State(html).Concat(fields).Select(x =>
				x.Split('=')[0] + "=" + HttpUtility.UrlEncode(x.Substring(x.IndexOf('=') + 1)))), cookie == null ? new string[0] : new[] { cookie });
		}

		static IEnumerable<string> State(string html)
		{
			// ASP.NET restores controls from __VIEWSTATE and checks posted values against
			// __EVENTVALIDATION, so both go back with the post. The pattern needs the attributes
			// in the order name, id, value. If they come in another order there is no match, and
			// the post is sent without state.
			return Regex.Matches(html, "name=\"(__VIEWSTATE|__EVENTVALIDATION)\" id=\"\\w+\" value=\"([^\"]*)\"").Cast<Match>()
				.Select(m => m.Groups[1].Value + "=" + m.Groups[2].Value);
		}

		/// <summary>A multipart POST of "name=value" fields and one file (field soub), processed as Cms.Page processes a page.</summary>
		static string Upload(string page, string cookie, string fileName, byte[] file, params string[] fields)
		{
			// A fresh GUID keeps the boundary from turning up inside a field value or the file
			// bytes, where it would cut the body short.
			string b = "jp" + Guid.NewGuid().ToString("N");
			MemoryStream body = new MemoryStream();
			Action<string> w = t => { byte[] x = Encoding.UTF8.GetBytes(t); body.Write(x, 0, x.Length); };
			foreach (string f in fields)
				w("--" + b + "\r\nContent-Disposition: form-data; name=\"" + f.Split('=')[0] + "\"\r\n\r\n" + f.Substring(f.IndexOf('=') + 1) + "\r\n");
			// The file part always comes last and always uses the field name soub.
			w("--" + b + "\r\nContent-Disposition: form-data; name=\"soub\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
			body.Write(file, 0, file.Length);
			// The CRLF before the closing boundary belongs to the delimiter, so the file keeps its
			// exact length. "Ahoj svete" is still read as 10 bytes.
			w("\r\n--" + b + "--\r\n");

			// The plain request sets up the site for the page. Its context is then replaced by one
			// that carries the multipart body.
			Cms.Request(page);
			StringWriter o = new StringWriter();
			HttpContext c = HttpContext.Current = new HttpContext(new Multipart(page, body.ToArray(), "multipart/form-data; boundary=" + b, cookie, o));
			// The hand-made context does not go through the module pipeline, so configuration and
			// URL rewriting run here, in that order, before the page handler.
			Configs.Ensure();
			UrlRewriteModule.ProcessRequest();
			c.ApplicationInstance = new HttpApplication();
			// A non-public field is set by reflection, so the name ties this to the System.Web
			// implementation in use. If the field is absent, GetField returns null and SetValue
			// throws.
			typeof(HttpContext).GetField("timeout_possible", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, 1);
			((IHttpHandler)BuildManager.CreateInstanceFromVirtualPath("/" + page, typeof(System.Web.UI.Page))).ProcessRequest(c);
			// The response is buffered, so it must be flushed before the writer holds the page
			// output.
			c.Response.Flush();
			return o.ToString();
		}

		/// <summary>
		/// SimpleWorkerRequest alone makes a GET with no body. These overrides turn it into a POST
		/// whose whole body is preloaded.
		/// </summary>
		class Multipart : SimpleWorkerRequest
		{
			readonly byte[] _body;
			readonly string _type, _cookie;

			public Multipart(string page, byte[] body, string type, string cookie, TextWriter o) : base(page, "", o)
			{
				_body = body;
				_type = type;
				_cookie = cookie == null ? null : cookie.Substring("Cookie: ".Length);
			}

			public override string GetHttpVerbName() { return "POST"; }
			public override byte[] GetPreloadedEntityBody() { return _body; }
			public override bool IsEntireEntityBodyIsPreloaded() { return true; }

			public override string GetKnownRequestHeader(int index)
			{
				// Content-Length is the byte count of the whole body. Other known headers are
				// reported as absent, and a null cookie means no cookie header.
				return index == HeaderContentLength ? _body.Length.ToString() : index == HeaderContentType ? _type : index == HeaderCookie ? _cookie : null;
			}
		}

		static string Store
		{
			// Tests search this XML as text, so their expected strings depend on the exact
			// attribute order and spacing of OuterXml.
			get { return DbXUtils.GetXmlFile(DbXUtils.DataFile.Vars).OuterXml; }
		}

		[Fact]
		public void D1_Login_LogsInThroughTheFormAndOff()
		{
			Start();
			User("admin", Rights.All);
			string form = Cms.Page("admin/login.aspx");
			Assert.Contains("name=\"txJmeno\"", form);
			// The login is typed in upper case. The redirect asserted below shows it is accepted
			// for the user added as "admin".
			Post("admin/login.aspx", "", form, null, "txJmeno=ADMIN", "txPwd=heslo", "btLogin=Přihlásit");
			Assert.Equal("/admin/main.aspx?w=1", Response.RedirectLocation);
			string cookie = "Cookie: jellyAuth=" + Response.Cookies["jellyAuth"].Value;
			Assert.Contains("admin <a href=\"login.aspx?a=logoff\">", Cms.Page("admin/main.aspx", "w=1", null, cookie));
			Assert.Contains("Nemáte oprávnění", Cms.Page("admin/denyDialog.aspx", "", null, cookie));

			Cms.Page("admin/login.aspx", "a=logoff", null, cookie);
			Assert.Equal("/admin/login.aspx", Response.RedirectLocation);
			// Logging off sends the cookie back already expired.
			Assert.True(Response.Cookies["jellyAuth"].Expires < DateTime.Now);
			Assert.Contains("Přihlášení vypršelo", Cms.Page("admin/denyDialog.aspx"));
		}

		[Fact]
		public void Login_BadPasswordAndThrottle_ShowTheirWarnings()
		{
			// loginTimeout is inserted into the Admin element, so a second attempt within it is
			// refused even with the right password.
			Start(r => r.Replace("<Admin ", "<Admin loginTimeout=\"60\" "));
			User("admin", Rights.All);
			string form = Cms.Page("admin/login.aspx");
			Assert.Contains("Chybné přihlašovací jméno nebo heslo.", Post("admin/login.aspx", "", form, null, "txJmeno=admin", "txPwd=spatne", "btLogin=x"));
			Assert.Contains("Příliš časté pokusy", Post("admin/login.aspx", "", form, null, "txJmeno=admin", "txPwd=heslo", "btLogin=x"));
			Assert.Null(Response.RedirectLocation);
			// Reading a response cookie by name adds an empty one when none was set, so a failed
			// login leaves the value null or empty.
			Assert.Empty(Response.Cookies["jellyAuth"].Value ?? "");
		}

		[Fact]
		public void Admin_UserWithoutRights_GetsTheDenyPage()
		{
			Start();
			User("admin", Rights.All);
			string guest = User("host", Rights.None), editor = User("editor", Editor);
			Assert.Contains("Nemáte oprávnění k této akci.", Cms.Page("admin/main.aspx", "v=home", null, guest));
			Assert.Equal(403, Response.StatusCode);
			Assert.Contains("Nemáte oprávnění k této akci.", Cms.Page("admin/exi.aspx", "", null, editor));
			Assert.Equal(403, Response.StatusCode);
			// Without a cookie the user is sent to login, and the requested path travels along
			// URL-encoded.
			Cms.Page("admin/main.aspx", "v=home");
			Assert.StartsWith("/admin/login.aspx?wiredirpath=%2fadmin%2f", Response.RedirectLocation);
		}

		[Fact]
		public void D2_MainShell_ShowsTreeMenuAndKeepsUiPrefs()
		{
			Start();
			string admin = User("admin", Rights.All);
			string html = Cms.Page("admin/main.aspx", "w=1", null, admin);
			Assert.Contains("admin <a href=\"login.aspx?a=logoff\">", html);
			Assert.Contains("onclick=\"BetJs.Jelly.Admin.OpenVariable('home'); return false;\">Úvodní stránka</a>", html);
			Assert.Contains("OpenAdmin('exi.aspx');\">Export a import</a>", html);
			Assert.DoesNotContain("langExi.aspx", html);
			Assert.Contains("Vyberte vlevo proměnnou", html);

			// These two calls store the UI state that the next main page renders: a 300px
			// navigation width and item 1 expanded.
			Cms.Page("admin/mainAjax.aspx", "akce=barAposition&v=300", null, admin);
			Cms.Page("admin/mainAjax.aspx", "akce=expanded&v=1", null, admin);
			html = Cms.Page("admin/main.aspx", "", null, admin);
			Assert.Contains("#nav { width: 300px; }", html);
			Assert.Contains("<li id=\"rpVars-1\" class=\"expanded\">", html);
		}

		[Fact]
		public void D3_VariableForm_SavesTheFieldEditors()
		{
			Start();
			string admin = User("admin", Rights.All);
			Language cs = Language.Get("cs");
			Collection authors = Collection.Get(cs, "authors");
			Variable author = authors.GetEmptyVariable(cs);
			author.SetFieldValue(cs, "name", "Karel");
			authors.Add(author, 0);
			string code = VarIdUtils.CodeInt(author.id);

			string form = Cms.Page("admin/main.aspx", "v=home", null, admin);
			Assert.Contains("onclick=\"BetJs.Jelly.Admin.WOpenWindow('help/restcs.aspx', 'rest');\"", form);
			Assert.Contains("<h1>Formátování textu</h1>", Cms.Page("admin/help/restcs.aspx"));
			// Inputs use Czech formats and are stored as follows. Price "1,5" is stored as 1.5.
			// Date 2.3.2024 becomes 20240302000000. The DateTime field posts date and time
			// separately, so 2.3.2024 with 10:30 becomes 20240302103000.
			string html = Post("admin/main.aspx", "v=home", form, admin, "title=Ahoj", "body=Text těla", "visits=5", "price=1,5", "shown=on",
				"date=2.3.2024", "timedatum=2.3.2024", "timecas=10:30", "author=" + code, "hButtonAction=2");
			Assert.Contains("<span class=\"ok message in\">Uloženo.</span>", html);
			Assert.Contains("<input name=\"visits\" value=\"5\" type=\"text\" />", html);
			string store = Store;
			foreach (string f in new[] { "\"title\" type=\"SimpleText\">Ahoj<", "\"body\" type=\"Text\"><Lang name=\"cs\">Text těla<",
				"\"visits\" type=\"Int\">5<", "\"price\" type=\"Decimal\">1.5<", "\"shown\" type=\"Bool\">true<",
				"\"date\" type=\"Date\">20240302000000<", "\"time\" type=\"DateTime\">20240302103000<", "\"author\" type=\"Reference\">" + code + "<" })
				Assert.Contains("<Field name=" + f, store);
			Assert.Contains("value=\" Karel\" class=\"jSelect\" /><input type=\"hidden\" name=\"author\" value=\"" + code + "\" />", html);
		}

		[Fact]
		public void D3_CustomField_TheSitesControlShowsValidatesAndSaves()
		{
			// This uses the site's own configuration, not the test site above, because the news
			// collection and its code field come from it.
			Cms.Start();
			string admin = User("admin", Rights.All);
			string form = Cms.Page("admin/main.aspx", "a=news", null, admin);
			Assert.Contains("<label>Kód zprávy</label>", form);
			// "A 1" fails the code check because of its space, and nothing is saved. "A-1" then
			// passes.
			Assert.Contains("Kód smí obsahovat jen", Post("admin/main.aspx", "a=news", form, admin, "title=Nová", "code=A 1", "hButtonAction=1"));
			Assert.DoesNotContain("Nová", Store);
			Assert.Contains("Uloženo.", Post("admin/main.aspx", "a=news", form, admin, "title=Nová", "code=A-1", "hButtonAction=1"));
			Assert.Contains("<Field name=\"code\" type=\"IdString\">A-1</Field>", Store);
			string id = VarIdUtils.CodeInt(Collection.Get(Language.Get("cs"), "news").itemsIds[0]);
			Assert.Contains("name=\"code\" value=\"A-1\"", Cms.Page("admin/main.aspx", "v=news(" + id + ")", null, admin));
		}

		[Fact]
		public void VariableForm_InvalidInput_KeepsTheFormWithItsErrors()
		{
			Start();
			string admin = User("admin", Rights.All);
			string form = Cms.Page("admin/main.aspx", "v=home", null, admin);
			// Three fields fail at once: title is required but empty, "pět" is not an integer, and
			// 31.2.2024 is not a valid date.
			string html = Post("admin/main.aspx", "v=home", form, admin, "title=", "visits=pět", "date=31.2.2024", "hButtonAction=2");
			Assert.Contains("Formulář obsahuje chyby", html);
			Assert.Contains("<div class=\"error\">", html);
			Assert.Contains("Pole musí být vyplněno.", html);
			Assert.Contains("Zadejte celé číslo.", html);
			Assert.Contains("Zadejte platné datum", html);
			// The invalid text is posted back into the form, and the store gets no home variable
			// at all.
			Assert.Contains("<input name=\"visits\" value=\"pět\" type=\"text\" />", html);
			Assert.DoesNotContain("Variable name=\"home\"", Store);
		}

		[Fact]
		public void D4_RootCollection_AddsReordersAndPicksItems()
		{
			Start();
			string admin = User("admin", Rights.All);
			foreach (string name in new[] { "Adam", "Bára" })
				Assert.Contains("Uloženo.", Post("admin/main.aspx", "a=authors", Cms.Page("admin/main.aspx", "a=authors", null, admin), admin,
					"name=" + name, "hButtonAction=1"));
			string list = Cms.Page("admin/main.aspx", "v=authors", null, admin);
			Assert.Matches("<tr id=\"col-0\" data-v=\"authors\\(\\w+\\)\"><td>Adam</td></tr><tr id=\"col-1\" [^>]+><td>Bára</td></tr>", list);
			int[] ids = Collection.Get(Language.Get("cs"), "authors").itemsIds;

			// The move posts the collection's action fields with the second id as the selection.
			// Afterwards Bára comes first, with Sorter values 128 for Bára and 256 for Adam.
			list = Post("admin/main.aspx", "v=authors", list, admin, "col-akce=1", "col-target=2147483647", "col-parent=-1", "col-selected=" + ids[1]);
			Assert.Matches("<tr id=\"col-0\" [^>]+><td>Bára</td></tr><tr id=\"col-1\" [^>]+><td>Adam</td></tr>", list);
			Assert.Matches("Adam</Field><Field name=\"orderField\" type=\"Sorter\">256<.*Bára</Field><Field name=\"orderField\" type=\"Sorter\">128<", Store);

			string form = Cms.Page("admin/main.aspx", "v=home", null, admin);
			// The picker's hidden field name is read from the form rather than written out,
			// matching name="h…Ids".
			string picker = Regex.Match(form, "name=\"(h\\w+Ids)\"").Groups[1].Value;
			string codes = VarIdUtils.CodeInt(ids[1]) + "," + VarIdUtils.CodeInt(ids[0]);
			Assert.Contains("Uloženo.", Post("admin/main.aspx", "v=home", form, admin, "title=Ahoj", picker + "=" + codes, "hButtonAction=2"));
			// The stored references keep the posted order, separated by a comma and a space.
			Assert.Contains("<Field name=\"authorList\" type=\"RefCollection\">" + codes.Replace(",", ", ") + "<", Store);
		}

		static byte[] Jpeg()
		{
			// The 40×30 image is smaller than the 160×120 thumb size from the test site. The
			// dialog still reports 160 x 120 px.
			using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(40, 30))
			using (MemoryStream m = new MemoryStream())
			{
				bmp.Save(m, System.Drawing.Imaging.ImageFormat.Jpeg);
				return m.ToArray();
			}
		}

		[Fact]
		public void D5_ImgDialog_UploadsInChunksAndFinishes()
		{
			Start();
			string admin = User("admin", Rights.All);
			Assert.Contains("Obrázek není vložen.", Cms.Page("admin/imgLoad.aspx", "t=home&f=photo", null, admin));
			Assert.Contains("Obrázek není vložen.", Cms.Page("admin/imgSimpleLoad.aspx", "t=home&f=logo", null, admin));
			Assert.Contains("var destFieldName = 'gallery';", Cms.Page("admin/imgColLoad.aspx", "t=home&f=gallery", null, admin));
			Assert.Contains("soubor musí být JPG, GIF, PNG", Cms.Page("admin/loadUtilsAjax.aspx", "action=simpleImgBadContent", null, admin));

			string id = Cms.Page("admin/imgLoadAjax.aspx", "action=startUpload&typePath=home&fieldName=photo", null, admin);
			byte[] jpg = Jpeg();
			// Each chunk is answered with the total received so far. For a 1001-byte file that is
			// 500, then 1001.
			int half = jpg.Length / 2;
			Assert.Equal(half.ToString(), Upload("admin/imgLoadAjax.aspx", admin, "fotka.jpg", jpg.Take(half).ToArray(), "uploadID=" + id, "fileIdx=0", "fileName=fotka.jpg"));
			Assert.Equal(jpg.Length.ToString(), Upload("admin/imgLoadAjax.aspx", admin, "fotka.jpg", jpg.Skip(half).ToArray(), "uploadID=" + id, "fileIdx=0", "fileName=fotka.jpg"));
			Assert.Equal(jpg.Length.ToString(), Cms.Page("admin/imgLoadAjax.aspx", "action=sizeQuery&uploadID=" + id, null, admin));
			string imgId = Cms.Page("admin/imgLoadAjax.aspx", "action=finishUpload&uploadID=" + id + "&alt=Popis", null, admin);

			string dialog = Cms.Page("admin/imgLoad.aspx", "t=home&f=photo&i=" + imgId, null, admin);
			Assert.Contains("<strong>fotka.jpg</strong><span>160 x 120 px</span>", dialog);
			Assert.Contains("/admin/imgGet.aspx?i=" + imgId + "&amp;w=", dialog);

			string form = Cms.Page("admin/main.aspx", "v=home", null, admin);
			Assert.Contains("Uloženo.", Post("admin/main.aspx", "v=home", form, admin, "title=Ahoj", "photo=" + imgId, "hButtonAction=2"));
			// The dialog and the form use the plain image id, while the store keeps it coded by
			// VarIdUtils.CodeInt.
			Assert.Contains("<Field name=\"photo\" type=\"Img\"><Img originalName=\"fotka.jpg\" id=\"" + VarIdUtils.CodeInt(int.Parse(imgId))
				+ "\"><Size name=\"thumb\" path=\"/fotka_thumb.jpg\" w=\"160\" h=\"120\"", Store);
			Assert.True(File.Exists(Bet.JellyPot.Glob.UpImgsLocalPath + "/fotka_thumb.jpg"));
		}

		[Fact]
		public void Upload_OverTheSizeLimit_Answers409()
		{
			Start(r => r.Replace("sizeLimit=\"4096\"", "sizeLimit=\"1\""));
			string admin = User("admin", Rights.All);
			string id = Cms.Page("admin/fileLoadAjax.aspx", "action=startUpload&typePath=home&fieldName=doc", null, admin);
			// The body is 1025 bytes, one more than 1024, with the limit lowered to 1.
			Assert.Equal("FileTooLong", Upload("admin/fileLoadAjax.aspx", admin, "a.txt", new byte[1025], "uploadID=" + id, "fileIdx=0", "fileName=a.txt"));
			Assert.Equal(409, Response.StatusCode);
		}

		[Fact]
		public void D6_FileDialog_UploadsAndSavesTheFile()
		{
			Start();
			string admin = User("admin", Rights.All);
			Assert.Contains("Soubor není vybrán.", Cms.Page("admin/fileLoad.aspx", "t=home&f=doc", null, admin));
			string id = Cms.Page("admin/fileLoadAjax.aspx", "action=startUpload&typePath=home&fieldName=doc", null, admin);
			// "Ahoj svete" is 10 ASCII bytes, which gives the answer "10" and the "10 B" in the
			// dialog.
			Assert.Equal("10", Upload("admin/fileLoadAjax.aspx", admin, "zprava.txt", Encoding.ASCII.GetBytes("Ahoj svete"), "uploadID=" + id, "fileIdx=0", "fileName=zprava.txt"));
			string fileId = Cms.Page("admin/fileLoadAjax.aspx", "action=finishUpload&uploadID=" + id + "&alt=Zprava", null, admin);

			string dialog = Cms.Page("admin/fileLoad.aspx", "t=home&f=doc&i=" + fileId, null, admin);
			Assert.Contains("<strong>zprava.txt</strong><span>10 B</span>", dialog);
			Assert.Contains("href=\"/admin/fileGet.aspx?i=" + fileId + "\"", dialog);
			// The icon is chosen from the file name's extension alone. No PDF was uploaded.
			Assert.Equal("<img src=\"/admin/AppLibs/fileIcons/fileIcons128/pdf.png\" alt=\"\" height=\"128\" width=\"128\" />",
				Cms.Page("admin/loadUtilsAjax.aspx", "action=fileIcon&fileName=dopis.pdf", null, admin));

			string form = Cms.Page("admin/main.aspx", "v=home", null, admin);
			Assert.Contains("zprava.txt", Post("admin/main.aspx", "v=home", form, admin, "title=Ahoj", "doc=" + fileId, "hButtonAction=2"));
			Assert.Contains("<Field name=\"doc\" type=\"File\"><File originalName=\"zprava.txt\" path=\"/zprava.txt\"", Store);
			Assert.Equal("Ahoj svete", File.ReadAllText(Bet.JellyPot.Glob.UpFilesLocalPath + "/zprava.txt"));
		}

		[Fact]
		public void D7_Users_AddEditAndDelete()
		{
			Start();
			string admin = User("admin", Rights.All);
			string form = Cms.Page("admin/userEdit.aspx", "", null, admin);
			Post("admin/userEdit.aspx", "", form, admin, "txLoginName=eva", "txPwd1=abc", "txPwd2=abc", "chAccess=on", "chIsEditor=on", "btSave=Uložit");
			Assert.Equal("/admin/users.aspx?l=cs", Response.RedirectLocation);
			// rights="1" comes from the editor box alone. Adding the admin box gives rights="3"
			// below.
			Assert.Matches("<User userID=\"2\" login=\"eva\" [^>]* rights=\"1\" groups=\"\" access=\"Allowed\"", UserDbUtils.GetUsersXDoc().OuterXml);
			Assert.Contains("<a href=\"userEdit.aspx?id=2\">eva</a>", Cms.Page("admin/users.aspx", "", null, admin));

			form = Cms.Page("admin/userEdit.aspx", "id=2", null, admin);
			Assert.Contains("<input type=\"checkbox\" name=\"chIsEditor\" checked=\"checked\" />", form);
			Post("admin/userEdit.aspx", "id=2", form, admin, "txLoginName=eva2", "chAccess=on", "chIsEditor=on", "chIsAdmin=on", "btSave=Uložit");
			Assert.Matches("<User userID=\"2\" login=\"eva2\" [^>]* rights=\"3\"", UserDbUtils.GetUsersXDoc().OuterXml);

			// The delete posts the state of a freshly loaded edit form.
			Post("admin/userEdit.aspx", "id=2", Cms.Page("admin/userEdit.aspx", "id=2", null, admin), admin, "btDelete=Smazat");
			Assert.DoesNotContain("userID=\"2\"", UserDbUtils.GetUsersXDoc().OuterXml);
			Assert.DoesNotContain("eva", Cms.Page("admin/users.aspx", "", null, admin));
		}

		[Fact]
		public void D8_Licences_RefuseEveryKeyAndNonAdmins()
		{
			Start();
			string admin = User("admin", Rights.All), editor = User("editor", Editor);
			Assert.Contains("Nemáte oprávnění k této akci.", Cms.Page("admin/licences.aspx", "", null, editor));
			// Page processing wraps the exception the licence check throws in an
			// HttpUnhandledException, so the reason is read from InnerException.
			HttpUnhandledException e = Assert.Throws<HttpUnhandledException>(() => Cms.Page("admin/licences.aspx", "", null, admin));
			Assert.Equal(RegKeyExeption.Reason.InvalidCode, Assert.IsType<RegKeyExeption>(e.InnerException).reason);
		}

		[Fact]
		public void D9_About_ErrTestAndEmailTest()
		{
			// A free port for each test keeps the test SMTP server from clashing with others. It
			// replaces the port 2525 in runtime.config.
			int port = Smtp.FreePort();
			Start(r => r.Replace("port=\"2525\"", "port=\"" + port + "\"").Replace("</EmailForms>", "<EmailForm name=\"contact\" to=\"info@example.com\" /></EmailForms>"));
			string admin = User("admin", Rights.All);
			string about = Cms.Page("admin/errTest.aspx", "", null, admin);
			Assert.Contains("<tr><th>project name:</th><td colspan=\"3\">sample</td></tr>", about);
			Assert.Contains("Adresy pro zasílání chyb nejsou nastaveny.", about);
			Assert.Contains("<span class=\"resultOk\">Testovací chyba „nesprávný typ proměnné“ byla vyvolána a zaznamenána.</span>",
				Post("admin/errTest.aspx", "", about, admin, "btWrongTypeError=x"));

			string page = Cms.Page("admin/emailTest.aspx", "", null, admin);
			Assert.Contains("<input type=\"radio\" name=\"ed\" value=\"e-contact\" /></td><td>contact</td><td>127.0.0.1</td>", page);
			// The server is listening before the form is posted, because the mail is sent during
			// the post.
			using (Smtp smtp = new Smtp(port))
			{
				Assert.Contains("<span class=\"resultOk\">E-mail byl odeslán.</span>", Post("admin/emailTest.aspx", "", page, admin, "ed=e-contact", "btMail=x"));
				// The subject arrives as a UTF-8 encoded word in Q encoding, so it is matched in
				// that form.
				Assert.Contains("Subject: =?utf-8?Q?Test=20e-mailu=20formul=C3=A1=C5=99e=20contact?=", smtp.WaitFor("info@example.com"));
				Post("admin/emailTest.aspx", "", page, admin, "ed=e-contact", "chVlastniEmail=on", "txVlastniMail=jan@example.com", "btMail=x");
				smtp.WaitFor("jan@example.com");
			}
		}

		[Fact]
		public void ErrTest_MailTest_GoesToTheLogMailServersPort()
		{
			int port = Smtp.FreePort();
			// The LogMail element is added under Settings, pointing the error mail at the test
			// server's port.
			Start(r => r.Replace("</Settings>", "<Exceptions><LogMail smtp=\"127.0.0.1\" port=\"" + port + "\" from=\"web@example.com\" to=\"admin@example.com\" /></Exceptions></Settings>"));
			string admin = User("admin", Rights.All);
			string about = Cms.Page("admin/errTest.aspx", "", null, admin);
			using (Smtp smtp = new Smtp(port))
			{
				Assert.Contains("E-mail byl odeslán.", Post("admin/errTest.aspx", "", about, admin, "ed=e-0", "btMail=x"));
				smtp.WaitFor("admin@example.com");
			}
		}

		[Fact]
		public void D10_AdminTools_ChecksTextsResavesAndClearsCache()
		{
			Start();
			string admin = User("admin", Rights.All);
			string page = Cms.Page("admin/adminTools.aspx", "", null, admin);
			Assert.Contains("Zkontroluje textové soubory webu (texts/cs.config).", page);
			Assert.Contains("<span class=\"resultOk\">Textové soubory webu jsou v pořádku.</span>", Post("admin/adminTools.aspx", "", page, admin, "btTxtCheck=x"));
			Assert.Contains("id=\"btResave\" /> <span class=\"resultOk\">Hotovo.</span>", Post("admin/adminTools.aspx", "", page, admin, "btResave=x"));
			// The entry exists before the clear, so its absence afterwards shows the cache was
			// emptied.
			HttpRuntime.Cache.Insert("jpTest", 1);
			Assert.Contains("id=\"btCacheClear\" /> <span class=\"resultOk\">Hotovo.</span>", Post("admin/adminTools.aspx", "", page, admin, "btCacheClear=x"));
			Assert.Null(HttpRuntime.Cache["jpTest"]);
		}

		[Fact]
		public void D11_MediaTools_ChecksAndTrashesUnusedFiles()
		{
			Start();
			string admin = User("admin", Rights.All);
			string page = Cms.Page("admin/mediaAdminTools.aspx", "", null, admin);
			Assert.Contains("Výsledek kontroly <span class=\"resultOk\">Obrázky a soubory jsou v pořádku.</span>", Post("admin/mediaAdminTools.aspx", "", page, admin, "btCheck=x"));
			// The upload directory may not exist yet on a fresh site. The stray file is
			// unreferenced, so it is moved to imgs under the trash and counted as 1.
			Directory.CreateDirectory(Bet.JellyPot.Glob.UpImgsLocalPath);
			File.WriteAllText(Bet.JellyPot.Glob.UpImgsLocalPath + "/stary.jpg", "x");
			Assert.Contains("<span class=\"resultOk\">Nepoužité soubory byly přesunuty do koše.</span> Počet souborů přesunutých do koše: 1",
				Post("admin/mediaAdminTools.aspx", "", page, admin, "btTrash=x"));
			Assert.False(File.Exists(Bet.JellyPot.Glob.UpImgsLocalPath + "/stary.jpg"));
			Assert.True(File.Exists(Bet.JellyPot.Glob.TrashLocalPath + "/imgs/stary.jpg"));
		}

		[Fact]
		public void D12_Exi_ExportsAndImportsTheContent()
		{
			Start();
			string admin = User("admin", Rights.All);
			Assert.Contains("Uloženo.", Post("admin/main.aspx", "v=home", Cms.Page("admin/main.aspx", "v=home", null, admin), admin, "title=Ahoj", "hButtonAction=2"));
			string page = Cms.Page("admin/exi.aspx", "", null, admin);
			string xml = Post("admin/exi.aspx", "", page, admin, "btExport22=x");
			Assert.Contains("<JellyPotContent app=\"JellyPot\" exportVersion=\"2.2\"", xml);
			Assert.Contains("<Field name=\"title\" type=\"SimpleText\">Ahoj</Field>", xml);
			Assert.Equal("attachment; filename=\"sample_content.xml\"", Response.Headers["Content-Disposition"]);

			byte[] changed = Encoding.UTF8.GetBytes(xml.Replace(">Ahoj<", ">Nazdar<"));
			// A test-only import reports success but leaves the store unchanged, so "Ahoj" is
			// still there before the real import.
			Assert.Contains("Test: Import proběhl bez chyb.", Upload("admin/exi.aspx", admin, "c.xml", changed, State(page).Concat(new[] { "chTestOnly=on", "btImport=x" }).ToArray()));
			Assert.Contains(">Ahoj<", Store);
			Assert.Contains("<span class=\"resultOk\">Import proběhl bez chyb.</span>", Upload("admin/exi.aspx", admin, "c.xml", changed, State(page).Concat(new[] { "btImport=x" }).ToArray()));
			Assert.Contains("<Field name=\"title\" type=\"SimpleText\">Nazdar</Field>", Store);
		}

		[Fact]
		public void D13_LangExi_ExportsAndImportsATranslation()
		{
			// The langExi page is offered only with this setting. D2 asserts it is absent by
			// default.
			Start(r => r.Replace("</NonFormal>", "<LangExi enabled=\"true\" /></NonFormal>"));
			string admin = User("admin", Rights.All);
			Assert.Contains("Uloženo.", Post("admin/main.aspx", "v=home", Cms.Page("admin/main.aspx", "v=home", null, admin), admin, "title=Ahoj", "body=Tělo", "hButtonAction=2"));
			Assert.Contains("OpenAdmin('langExi.aspx');", Cms.Page("admin/main.aspx", "", null, admin));
			string page = Cms.Page("admin/langExi.aspx", "", null, admin);
			string xml = Post("admin/langExi.aspx", "", page, admin, "btExport=x");
			Assert.Matches("<TextsToTranslate app=\"JellyPot\" exportVersion=\"2.2\" lang=\"cs\"[^>]*>\\s*<Variable id=\"\\w+\">\\s*<Field name=\"body\">\\s*Tělo\\s*</Field>", xml);

			Assert.Contains("<span class=\"ok\">Hotovo, ok</span>", Upload("admin/langExi.aspx", admin, "en.xml", Encoding.UTF8.GetBytes(xml.Replace("Tělo", "Body")),
				State(page).Concat(new[] { "selImportLanguage=en", "btImport=x" }).ToArray()));
			// Importing as en adds an en value beside the kept cs text.
			Assert.Matches("<Field name=\"body\" type=\"Text\"><Lang name=\"cs\">Tělo</Lang><Lang name=\"en\">\\s*Body\\s*</Lang>", Store);
		}

		[Fact]
		public void D14_FrontendUpload_TakesChunksWithinItsLimits()
		{
			Start();
			// This upload runs without a cookie. The declared fileSize of 10 is reached by chunks
			// of 4 and 6 bytes.
			string id = Cms.Page("admin/frontend/fileJQLoadAjax.aspx", "action=startUpload&fileName=cv.txt&inputName=cv&fileSize=10&maxSize=100&fileTypes=.txt");
			Assert.Equal("4", Upload("admin/frontend/fileJQLoadAjax.aspx", null, "cv.txt", Encoding.ASCII.GetBytes("Ahoj"), "fileID=" + id));
			Assert.Equal("10", Upload("admin/frontend/fileJQLoadAjax.aspx", null, "cv.txt", Encoding.ASCII.GetBytes(" svete"), "fileID=" + id));
			Assert.Equal("10", Cms.Page("admin/frontend/fileJQLoadAjax.aspx", "action=sizeQuery&fileID=" + id));
			Assert.Equal("Ahoj svete", File.ReadAllText(Bet.JellyPot.UploadFileJQ.UploadUtils.LocalTempFilePath(int.Parse(id))));

			// One more byte would make 11 against the 10 declared at start.
			Assert.Equal("FileTooLong", Upload("admin/frontend/fileJQLoadAjax.aspx", null, "cv.txt", Encoding.ASCII.GetBytes("!"), "fileID=" + id));
			Assert.Equal(409, Response.StatusCode);
			// .exe is not in the fileTypes list, so the start is refused.
			Assert.Equal("NotAccepted", Cms.Page("admin/frontend/fileJQLoadAjax.aspx", "action=startUpload&fileName=cv.exe&inputName=cv&fileSize=10&maxSize=100&fileTypes=.txt"));
			Assert.Equal(409, Response.StatusCode);
		}

		[Fact]
		public void D15_SeoModule_RedirectsToItsHosts()
		{
			Start();
			FieldInfo current = typeof(UrlRewriteModule).GetField("_currentModule", BindingFlags.Static | BindingFlags.NonPublic);
			// The static module field is cleared before Init and again in finally, so this test's
			// module never reaches later tests, whatever the asserts do.
			current.SetValue(null, null);
			try
			{
				new ZenmeTia.SeoModules.SeoModule().Init(null);
				Cms.Request("admin/main.aspx", "v=home");
				Assert.Equal(301, Response.StatusCode);
				Assert.Equal("http://jp7xml.example/admin/main.aspx?v=home", Response.RedirectLocation);
				Cms.Request("en/default.aspx");
				Assert.Equal("http://jp7en.example/en/default.aspx", Response.RedirectLocation);
			}
			finally
			{
				current.SetValue(null, null);
			}
		}

		[Fact]
		public void D16_Form02_SendsTheFormAndThePartnerMail()
		{
			int port = Smtp.FreePort();
			Cms.Start(d => File.WriteAllText(Path.Combine(d, "runtime.config"), File.ReadAllText(Path.Combine(d, "runtime.config")).Replace("port=\"2525\"", "port=\"" + port + "\"")));
			string att = Path.Combine(Cms.AppDir, "cv.txt");
			File.WriteAllText(att, "Zivotopis");
			EmailFormData data = new EmailFormData();
			data.Add("name", "Jan");
			data.AddAtt("cv.txt", att);
			using (Smtp smtp = new Smtp(port))
			{
				Assert.Contains("<p class=\"sent\">", Post("form02.aspx", "", Cms.Page("form02.aspx"), null, "name=Jan", "email=jan@example.com", "message=Ahoj", "partnerForm=Odeslat"));
				// The form sends two mails, and each is waited for by its recipient.
				string mail = smtp.WaitFor("To: test2@mail.example");
				Assert.Contains("Subject: =?utf-8?Q?Zpr=C3=A1va=20z=20kontaktn=C3=ADho=20formul=C3=A1=C5=99e=20od=20Jan?=", mail);
				Assert.Contains("Jm=C3=A9no: Jan", mail);
				smtp.WaitFor("To: info@localhost.localdomain");
				// the partner mail carries the form's attachments
				new Bet.JpTest.Form02Page().SendPartner(null, new EmailFormEventArgs { data = data });
				mail = smtp.WaitFor("Wml2b3RvcGlz");
				Assert.Contains("content-disposition: attachment; filename=cv.txt", mail);
			}
		}

		[Fact]
		public void D17_Registration_ActCodeMailBodyAndPasswords()
		{
			Keys keys = new Keys();
			Bet.JellyPot.Registration.ActCode code = Bet.JellyPot.Registration.ActCode.Generate(keys, 42);
			Assert.Equal(16, code.fullCode.Length);
			Bet.JellyPot.Registration.ActCode parsed = Bet.JellyPot.Registration.ActCode.Parse(keys, code.fullCode);
			Assert.Equal(42, parsed.userID);
			Assert.Equal(code.code, parsed.code);
			Assert.False(Bet.JellyPot.Registration.ActCode.Parse(keys, "0000000000000000").isValid);

			Start();
			Cms.Request();
			// Carriage returns are removed so the comparison holds with either line ending.
			Assert.StartsWith("\nJméno: {name}\nE-mail: {email}\n", Bet.JellyPot.Registration.MailUtils.GetBody(Language.Get("cs"), "Forms/Contact/Body").Replace("\r", ""));

			Pwd v = new Pwd();
			Bet.AppBase.UI.Input a = new Bet.AppBase.UI.Input { Value = "tajne" }, b = new Bet.AppBase.UI.Input { Value = "tajne" };
			// After a matching pair, both inputs hold the same replacement text instead of the
			// password. Validating again with those values keeps pwd.
			v.Valide(a, b);
			Assert.Equal("tajne", v.pwd);
			Assert.Equal("E67on|E67on", a.Value + "|" + b.Value);
			v.Valide(a, b);
			Assert.Equal("tajne", v.pwd);
			// "taj" has 3 characters, below the 4 that IsPwdStrong requires.
			v.Valide(new Bet.AppBase.UI.Input { Value = "taj" }, new Bet.AppBase.UI.Input { Value = "taj" });
			Assert.Equal(Pwd.PwdErrType.TooShort, v.err);
			// On a mismatch, pwd becomes null and the first input is emptied.
			v.Valide(a = new Bet.AppBase.UI.Input { Value = "tajne" }, new Bet.AppBase.UI.Input { Value = "tajny" });
			Assert.Equal(Pwd.PwdErrType.NotMatch, v.err);
			Assert.Null(v.pwd);
			Assert.Equal("", a.Value);
		}

		class Keys : Bet.JellyPot.Registration.ActCode.IActKeys
		{
			public string userAbc { get { return "K3M9P2X7Q4W8R5T6"; } }
			public string codeAbc { get { return "abcdefghijkmnpqrstuvwxyz"; } }
		}

		class Pwd : Bet.JellyPot.Registration.UI.PwdValidator
		{
			public override PwdErrType IsPwdStrong(string pwd)
			{
				// Strength is reduced to a length of at least 4, so the tests decide which
				// passwords pass.
				return pwd.Length < 4 ? PwdErrType.TooShort : PwdErrType.Ok;
			}
		}
	}
}
