using System;
using System.IO;
using System.Reflection;
using System.Web;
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
			while (!File.Exists(Path.Combine(d, "JellyPot.csproj")))
				d = Path.GetDirectoryName(d.TrimEnd('/'));
			return d;
		}

		/// <summary>
		/// Makes appDir the application root (virtual "/") and starts a GET request of page?query in it.
		/// </summary>
		public static HttpContext Request(string appDir, string page = "default.aspx", string query = "", TextWriter output = null)
		{
			AppDomain d = AppDomain.CurrentDomain;
			d.SetData(".appPath", appDir.TrimEnd('/') + "/");
			d.SetData(".appVPath", "/");
			d.SetData(".appId", "JellyPot.Tests");
			d.SetData(".hostingVirtualPath", "/");
			d.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(object).Assembly.Location));
			HttpContext.Current = new HttpContext(new SimpleWorkerRequest(page, query, output ?? new StringWriter()));
			return HttpContext.Current;
		}

		/// <summary>
		/// Forgets the loaded configs and the handlers registered for their loading.
		/// </summary>
		public static void ResetConfigs()
		{
			Type t = typeof(Configs);
			t.GetField("_current", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			t.GetField("BeforeLoad", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			t.GetField("AfterLoad", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			Configs.EnsureInThread();
		}

		/// <summary>
		/// A new empty folder under the system temp folder.
		/// </summary>
		public static string TempDir()
		{
			string p = Path.Combine(Path.GetTempPath(), "jellypot-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(p);
			return p;
		}
	}
}
