using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;
using Bet.WebUtils;
using Xunit;

// The program keeps its state in statics (configs, caches, HttpContext): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JellyPot.Tests
{
	/// <summary>
	/// What the host gives the program: an ASP.NET application over a folder, and a request in it.
	/// </summary>
	public static class Web
	{
		public static readonly string RepoDir = FindRepo();
		public static readonly string WebDir = Path.Combine(RepoDir, "web");

		static string FindRepo()
		{
			string d = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the test output folder until the folder holding JellyPot.csproj.
			while (!File.Exists(Path.Combine(d, "JellyPot.csproj")))
				d = Path.GetDirectoryName(d.TrimEnd('/'));
			return d;
		}

		/// <summary>
		/// Makes appDir the application root (virtual "/") and starts a GET request of page?query in it,
		/// with the given "Name: value" headers. System.Web reads appDir/web.config as under Mono's host.
		/// </summary>
		public static HttpContext Request(string appDir, string page = "default.aspx", string query = "", TextWriter output = null, params string[] headers)
		{
			return Request(appDir, page, query, null, output, headers);
		}

		/// <summary>
		/// As Request, a POST of the form fields (url-encoded "a=1&amp;b=2") when form is not null.
		/// </summary>
		public static HttpContext Request(string appDir, string page, string query, string form, TextWriter output, params string[] headers)
		{
			AppDomain d = AppDomain.CurrentDomain;
			// Always exactly one trailing slash: "/tmp/site" and "/tmp/site/" both give
			// "/tmp/site/".
			d.SetData(".appPath", appDir.TrimEnd('/') + "/");
			d.SetData(".appVPath", "/");
			d.SetData(".appId", "JellyPot.Tests");
			d.SetData(".hostingVirtualPath", "/");
			d.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(object).Assembly.Location));
			d.SetData(".:!MonoAspNetHostedApp!:.", "yes"); // the mark Mono's host sets: web.config is looked up in .appPath
			// The web.config and app caches are cleared only when the folder changes, so requests
			// in the same folder keep what the first one loaded.
			if (_appDir != appDir)
			{
				ForgetWebConfig();
				ForgetAppParts();
			}
			// Created once per domain and kept for later folders.
			if (HostingEnvironment.VirtualPathProvider == null) // set up only when the app path is known, as in a hosted domain
				typeof(HostingEnvironment).GetField("vpath_provider", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null,
					Activator.CreateInstance(typeof(HostingEnvironment).Assembly.GetType("System.Web.Hosting.DefaultVirtualPathProvider"), true));
			_appDir = appDir;
			if (form != null)
				headers = headers.Concat(new[] { "Content-Type: application/x-www-form-urlencoded" }).ToArray();
			// Without an output, the response goes to a StringWriter nobody reads.
			HttpContext.Current = new HttpContext(new Worker(page, query, form, output ?? new StringWriter(), headers));
			return HttpContext.Current;
		}

		static string _appDir;

		/// <summary>
		/// Forgets the web.config read for another folder: System.Web keeps it per virtual path.
		/// </summary>
		static void ForgetWebConfig()
		{
			foreach (string f in new[] { "configurations", "configPaths", "sectionCache" })
			{
				object c = typeof(WebConfigurationManager).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
				c.GetType().GetMethod("Clear").Invoke(c, null);
			}
		}

		/// <summary>
		/// Forgets the Glob and error handler a main module registered for the application in another folder.
		/// </summary>
		static void ForgetAppParts()
		{
			typeof(Bet.AppBase.Glob).GetField("_g", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(Bet.AppBase.ErrorHandler).GetField("_eh", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}

		/// <summary>
		/// A request with the given "Name: value" headers.
		/// </summary>
		class Worker : SimpleWorkerRequest
		{
			readonly string[][] _h;
			readonly byte[] _body;
			readonly TextWriter _out;

			public Worker(string page, string query, string form, TextWriter output, string[] headers) : base(page, query, output)
			{
				_out = output;
				// Split at the first colon only, so "Host: a:80" gives ["Host", "a:80"]; both
				// parts are trimmed.
				_h = headers.Select(x => x.Split(new[] { ':' }, 2).Select(y => y.Trim()).ToArray()).ToArray();
				_body = form == null ? null : System.Text.Encoding.UTF8.GetBytes(form);
			}

			// With a StreamWriter as output, the body is kept byte for byte as a host sends it (images, downloads).
			public override void SendResponseFromMemory(byte[] data, int length)
			{
				StreamWriter s = _out as StreamWriter;
				if (s == null)
				{
					base.SendResponseFromMemory(data, length);
					return;
				}
				// Flushes text already written through the writer so it lands before these bytes.
				s.Flush();
				s.BaseStream.Write(data, 0, length);
			}

			public override void SendResponseFromFile(string filename, long offset, long length)
			{
				// Reads the whole file, then keeps length bytes from offset.
				byte[] b = File.ReadAllBytes(filename).Skip((int)offset).Take((int)length).ToArray();
				SendResponseFromMemory(b, b.Length);
			}

			public override string GetHttpVerbName()
			{
				return _body == null ? "GET" : "POST";
			}

			public override byte[] GetPreloadedEntityBody()
			{
				return _body;
			}

			public override bool IsEntireEntityBodyIsPreloaded()
			{
				return _body != null;
			}

			public override string GetKnownRequestHeader(int index)
			{
				// Taken from the UTF-8 body, not the headers, so it counts bytes: "a=é" is 3
				// characters but 4 bytes.
				if (index == HeaderContentLength && _body != null)
					return _body.Length.ToString();
				// Names are matched case-sensitively, and the first match wins.
				return _h.Where(x => x[0] == GetKnownRequestHeaderName(index)).Select(x => x[1]).FirstOrDefault();
			}

			public override string[][] GetUnknownRequestHeaders()
			{
				return _h.Where(x => GetKnownRequestHeaderIndex(x[0]) < 0).ToArray();
			}
		}

		/// <summary>
		/// Forgets the loaded configs and the handlers registered for their loading,
		/// and the Glob and the JellyPot ErrorHandler a started site registered (Cms.Start).
		/// </summary>
		public static void ResetConfigs()
		{
			Type t = typeof(Configs);
			t.GetField("_current", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			t.GetField("BeforeLoad", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			t.GetField("AfterLoad", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(Bet.AppBase.Glob).GetField("_g", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			FieldInfo eh = typeof(Bet.AppBase.ErrorHandler).GetField("_eh", BindingFlags.Static | BindingFlags.NonPublic);
			// Only a JellyPot handler is dropped; any other registered handler stays.
			if (eh.GetValue(null) is Bet.JellyPot.ErrorHandler)
				eh.SetValue(null, null);
			Configs.EnsureInThread();
			// other threads (the data store's save timer) keep the configs they first saw in this slot: forget it for all of them
			System.Threading.Thread.FreeNamedDataSlot("InUtils.Configs.ConfigCol");
		}

		/// <summary>
		/// A new empty folder under the system temp folder.
		/// </summary>
		public static string TempDir()
		{
			// The "N" format gives 32 hex digits without dashes, so every call makes a new folder.
			string p = Path.Combine(Path.GetTempPath(), "jellypot-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(p);
			return p;
		}
	}
}
