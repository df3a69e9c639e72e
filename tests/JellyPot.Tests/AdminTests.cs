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
		/// <summary>Forgets the site's parts Cms.Start set in statics, for the tests that run without them.</summary>
		public void Dispose()
		{
			foreach (Type t in new[] { typeof(Bet.AppBase.Glob), typeof(Bet.AppBase.ErrorHandler), typeof(Bet.AppBase.Texts) })
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => f.Name == "_g" || f.Name == "_eh" || f.Name == "_tf"))
					f.SetValue(null, null);
		}

		const string Site = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Site xmlns=""urn:jellypot:site"">
  <Project name=""sample"" />
  <Languages><Language name=""cs"" title=""Česky"" culture=""cs-CZ"" /><Language name=""en"" title=""English"" culture=""en-GB"" /></Languages>
  <Types>
    <Type name=""Article"">
      <SimpleText name=""title"" required=""true"" />
      <Text name=""body"" langDepend=""firstValue"" />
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
				if (runtime != null) File.WriteAllText(r, runtime(File.ReadAllText(r)));
			});
		}

		/// <summary>Adds a user and logs him in through LoginUtils; returns his auth cookie as a request header.</summary>
		static string User(string login, Rights rights)
		{
			Cms.Request("admin/login.aspx");
			UserDbUtils.AddUser(login, "heslo", UserAccess.Allowed, rights, new string[0]);
			LoginUtils.IsUsers(true);
			Assert.True(LoginUtils.Login(login, "heslo"));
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
			return Cms.Page(page, query, string.Join("&", State(html).Concat(fields).Select(x =>
				x.Split('=')[0] + "=" + HttpUtility.UrlEncode(x.Substring(x.IndexOf('=') + 1)))), cookie == null ? new string[0] : new[] { cookie });
		}

		static IEnumerable<string> State(string html)
		{
			return Regex.Matches(html, "name=\"(__VIEWSTATE|__EVENTVALIDATION)\" id=\"\\w+\" value=\"([^\"]*)\"").Cast<Match>()
				.Select(m => m.Groups[1].Value + "=" + m.Groups[2].Value);
		}

		/// <summary>A multipart POST of "name=value" fields and one file (field soub), processed as Cms.Page processes a page.</summary>
		static string Upload(string page, string cookie, string fileName, byte[] file, params string[] fields)
		{
			string b = "jp" + Guid.NewGuid().ToString("N");
			MemoryStream body = new MemoryStream();
			Action<string> w = t => { byte[] x = Encoding.UTF8.GetBytes(t); body.Write(x, 0, x.Length); };
			foreach (string f in fields)
				w("--" + b + "\r\nContent-Disposition: form-data; name=\"" + f.Split('=')[0] + "\"\r\n\r\n" + f.Substring(f.IndexOf('=') + 1) + "\r\n");
			w("--" + b + "\r\nContent-Disposition: form-data; name=\"soub\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
			body.Write(file, 0, file.Length);
			w("\r\n--" + b + "--\r\n");

			Cms.Request(page);
			StringWriter o = new StringWriter();
			HttpContext c = HttpContext.Current = new HttpContext(new Multipart(page, body.ToArray(), "multipart/form-data; boundary=" + b, cookie, o));
			Configs.Ensure();
			UrlRewriteModule.ProcessRequest();
			c.ApplicationInstance = new HttpApplication();
			typeof(HttpContext).GetField("timeout_possible", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, 1);
			((IHttpHandler)BuildManager.CreateInstanceFromVirtualPath("/" + page, typeof(System.Web.UI.Page))).ProcessRequest(c);
			c.Response.Flush();
			return o.ToString();
		}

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
				return index == HeaderContentLength ? _body.Length.ToString() : index == HeaderContentType ? _type : index == HeaderCookie ? _cookie : null;
			}
		}

		static string Store
		{
			get { return DbXUtils.GetXmlFile(DbXUtils.DataFile.Vars).OuterXml; }
		}

		[Fact]
		public void D1_Login_LogsInThroughTheFormAndOff()
		{
			Start();
			User("admin", Rights.All);
			string form = Cms.Page("admin/login.aspx");
			Assert.Contains("name=\"txJmeno\"", form);
			Post("admin/login.aspx", "", form, null, "txJmeno=ADMIN", "txPwd=heslo", "btLogin=Přihlásit");
			Assert.Equal("/admin/main.aspx?w=1", Response.RedirectLocation);
			string cookie = "Cookie: jellyAuth=" + Response.Cookies["jellyAuth"].Value;
			Assert.Contains("admin <a href=\"login.aspx?a=logoff\">", Cms.Page("admin/main.aspx", "w=1", null, cookie));
			Assert.Contains("Nemáte oprávnění", Cms.Page("admin/denyDialog.aspx", "", null, cookie));

			Cms.Page("admin/login.aspx", "a=logoff", null, cookie);
			Assert.Equal("/admin/login.aspx", Response.RedirectLocation);
			Assert.True(Response.Cookies["jellyAuth"].Expires < DateTime.Now);
			Assert.Contains("Přihlášení vypršelo", Cms.Page("admin/denyDialog.aspx"));
		}

		[Fact]
		public void Login_BadPasswordAndThrottle_ShowTheirWarnings()
		{
			Start(r => r.Replace("<Admin ", "<Admin loginTimeout=\"60\" "));
			User("admin", Rights.All);
			string form = Cms.Page("admin/login.aspx");
			Assert.Contains("Chybné přihlašovací jméno nebo heslo.", Post("admin/login.aspx", "", form, null, "txJmeno=admin", "txPwd=spatne", "btLogin=x"));
			Assert.Contains("Příliš časté pokusy", Post("admin/login.aspx", "", form, null, "txJmeno=admin", "txPwd=heslo", "btLogin=x"));
			Assert.Null(Response.RedirectLocation);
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
		public void VariableForm_InvalidInput_KeepsTheFormWithItsErrors()
		{
			Start();
			string admin = User("admin", Rights.All);
			string form = Cms.Page("admin/main.aspx", "v=home", null, admin);
			string html = Post("admin/main.aspx", "v=home", form, admin, "title=", "visits=pět", "date=31.2.2024", "hButtonAction=2");
			Assert.Contains("Formulář obsahuje chyby", html);
			Assert.Contains("<div class=\"error\">", html);
			Assert.Contains("Pole musí být vyplněno.", html);
			Assert.Contains("Zadejte celé číslo.", html);
			Assert.Contains("Zadejte platné datum", html);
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

			list = Post("admin/main.aspx", "v=authors", list, admin, "col-akce=1", "col-target=2147483647", "col-parent=-1", "col-selected=" + ids[1]);
			Assert.Matches("<tr id=\"col-0\" [^>]+><td>Bára</td></tr><tr id=\"col-1\" [^>]+><td>Adam</td></tr>", list);
			Assert.Matches("Bára</Field><Field name=\"orderField\" type=\"Sorter\">128<.*Adam</Field><Field name=\"orderField\" type=\"Sorter\">256<|"
				+ "Adam</Field><Field name=\"orderField\" type=\"Sorter\">256<.*Bára</Field><Field name=\"orderField\" type=\"Sorter\">128<", Store);

			string form = Cms.Page("admin/main.aspx", "v=home", null, admin);
			string picker = Regex.Match(form, "name=\"(h\\w+Ids)\"").Groups[1].Value;
			string codes = VarIdUtils.CodeInt(ids[1]) + "," + VarIdUtils.CodeInt(ids[0]);
			Assert.Contains("Uloženo.", Post("admin/main.aspx", "v=home", form, admin, "title=Ahoj", picker + "=" + codes, "hButtonAction=2"));
			Assert.Contains("<Field name=\"authorList\" type=\"RefCollection\">" + codes.Replace(",", ", ") + "<", Store);
		}

		static byte[] Jpeg()
		{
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
			Assert.Contains("var destFieldName = 'gallery';", Cms.Page("admin/imgColLoad.aspx", "t=home&f=gallery", null, admin));
			Assert.Contains("soubor musí být JPG, GIF, PNG", Cms.Page("admin/loadUtilsAjax.aspx", "action=simpleImgBadContent", null, admin));

			string id = Cms.Page("admin/imgLoadAjax.aspx", "action=startUpload&typePath=home&fieldName=photo", null, admin);
			byte[] jpg = Jpeg();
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
			Assert.Equal("FileTooLong", Upload("admin/fileLoadAjax.aspx", admin, "a.txt", new byte[1025], "uploadID=" + id, "fileIdx=0", "fileName=a.txt"));
			Assert.Equal(409, Response.StatusCode);
		}
	}
}
