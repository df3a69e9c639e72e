using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using GalviRen;

namespace Bet.JellyPot
{
	/// <summary>
	/// Adresa stránky rozložená na části: protokol, server, cesta aplikace, cesta v aplikaci (s jazykovým adresářem),
	/// query a kotva. Cesta jiného než výchozího jazyka začíná adresářem jazyka (/en/stranka.aspx).
	/// </summary>
	public class Url
	{
		public string protocol { get; set; }
		/// <summary>Jméno serveru (s portem, není-li výchozí); "" u adresy bez serveru</summary>
		public string server { get; set; }
		/// <summary>Virtuální adresář aplikace ("" pro kořen)</summary>
		public string appPath { get; set; }
		/// <summary>Cesta v aplikaci (/en/stranka.aspx), u relativní adresy relativní cesta</summary>
		public string pathWithoutApp { get; set; }
		public NameValueCollection query { get; private set; }
		public string anchor { get; set; }
		/// <summary>Zda je cesta absolutní (od kořene), ne relativní ke stránce</summary>
		public bool isAbsolutePath { get; private set; }

		#region konstruktory
		public Url(HttpRequest request)
		{
			protocol = request.Url.Scheme;
			server = request.Url.Authority;
			appPath = request.ApplicationPath == "/" ? "" : request.ApplicationPath;
			pathWithoutApp = request.Path.Substring(appPath.Length);
			query = new NameValueCollection(request.QueryString);
			anchor = "";
			isAbsolutePath = true;
		}

		public Url(Url url)
		{
			protocol = url.protocol;
			server = url.server;
			appPath = url.appPath;
			pathWithoutApp = url.pathWithoutApp;
			query = new NameValueCollection(url.query);
			anchor = url.anchor;
			isAbsolutePath = url.isAbsolutePath;
		}

		/// <summary>
		/// Z textu adresy: http://server/cesta?q#kotva, /cesta?q, nebo relativní cesta.
		/// Začíná-li cesta cestou aplikace, ta se oddělí.
		/// </summary>
		public Url(string url)
		{
			string s = url ?? "";
			protocol = "http";
			server = "";
			appPath = "";
			anchor = "";
			int i = s.IndexOf('#');
			if (i > -1)
			{
				anchor = s.Substring(i + 1);
				s = s.Substring(0, i);
			}
			query = new NameValueCollection();
			i = s.IndexOf('?');
			if (i > -1)
			{
				NameValueCollection q = HttpUtility.ParseQueryString(s.Substring(i + 1));
				foreach (string key in q.AllKeys)
					query[key] = q[key];
				s = s.Substring(0, i);
			}
			i = s.IndexOf("://");
			if (i > -1)
			{
				protocol = s.Substring(0, i);
				s = s.Substring(i + 3);
				i = s.IndexOf('/');
				server = i > -1 ? s.Substring(0, i) : s;
				s = i > -1 ? s.Substring(i) : "/";
			}
			isAbsolutePath = s.StartsWith("/");
			string app = isAbsolutePath ? Glob.AppPath : "";
			if (app != "" && (Strings.Compare(s, app, Case.Insenzitive) || s.StartsWith(app + "/", StringComparison.OrdinalIgnoreCase)))
			{
				appPath = app;
				s = s.Substring(app.Length);
			}
			pathWithoutApp = s;
		}
		#endregion

		#region části adresy
		/// <summary>Cesta včetně cesty aplikace</summary>
		public string path
		{
			get { return appPath + pathWithoutApp; }
		}

		/// <summary>Query bez otazníku ("" bez parametrů)</summary>
		public string queryString
		{
			get
			{
				List<string> parts = new List<string>();
				foreach (string key in query.AllKeys)
					parts.Add(key == null ? HttpUtility.UrlEncode(query[key]) : HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(query[key]));
				return string.Join("&", parts.ToArray());
			}
		}

		/// <summary>Cesta s query</summary>
		public string fullPath
		{
			get
			{
				string q = queryString;
				return q == "" ? path : path + "?" + q;
			}
		}

		public string fullUrlWithoutAnchor
		{
			get { return fullPath; }
		}

		/// <summary>Cesta s query a kotvou (bez serveru)</summary>
		public string fullUrl
		{
			get { return anchor == "" ? fullPath : fullPath + "#" + anchor; }
		}

		/// <summary>Protokol a server (http://server); "" u adresy bez serveru</summary>
		public string fullServerName
		{
			get { return server == "" ? "" : protocol + "://" + server; }
		}

		public string fullUrlWithServer
		{
			get { return fullServerName + fullUrl; }
		}

		public string fileName
		{
			get { return pathWithoutApp.Substring(pathWithoutApp.LastIndexOf('/') + 1); }
		}

		/// <summary>Přípona souboru s tečkou; "" bez přípony</summary>
		public string extension
		{
			get { return Path.GetExtension(fileName); }
		}

		public string fileNameWithoutExtension
		{
			get { return Path.GetFileNameWithoutExtension(fileName); }
		}

		/// <summary>První adresář cesty v aplikaci (/en/stranka.aspx: en); "" bez adresáře</summary>
		public string langDir
		{
			get
			{
				string[] parts = pathWithoutApp.Split('/');
				return isAbsolutePath && parts.Length > 2 ? parts[1] : "";
			}
		}
		#endregion

		#region odvozené adresy
		/// <summary>
		/// Adresa téže stránky v jazyce lang: jazykový adresář se odebere a pro jiný než výchozí jazyk se přidá nový.
		/// </summary>
		public Url GetTranslation(Language lang)
		{
			Url result = new Url(this);
			if (!isAbsolutePath) return result;
			string dir = langDir;
			if (dir != "" && LangUtils.isLangDefined(dir))
				result.pathWithoutApp = pathWithoutApp.Substring(dir.Length + 1);
			if (lang != Language.Empty && lang != LangUtils.DefaultLang)
				result.pathWithoutApp = "/" + lang.name + result.pathWithoutApp;
			return result;
		}

		/// <summary>
		/// Relativní adresu vztáhne k adrese baseUrl (cesta, server, aplikace); absolutní vrátí jako kopii.
		/// </summary>
		public Url Absolutize(Url baseUrl)
		{
			Url result = new Url(this);
			if (result.server == "") result.CopyServerPart(baseUrl);
			if (isAbsolutePath) return result;
			result.appPath = baseUrl.appPath;
			result.isAbsolutePath = true;
			if (pathWithoutApp == "")
			{
				result.pathWithoutApp = baseUrl.pathWithoutApp;
				return result;
			}
			List<string> parts = new List<string>(baseUrl.pathWithoutApp.Split('/'));
			parts.RemoveAt(parts.Count - 1);
			foreach (string part in pathWithoutApp.Split('/'))
			{
				if (part == "..") { if (parts.Count > 1) parts.RemoveAt(parts.Count - 1); }
				else if (part != ".") parts.Add(part);
			}
			result.pathWithoutApp = string.Join("/", parts.ToArray());
			return result;
		}

		/// <summary>
		/// Převezme protokol a server z adresy url.
		/// </summary>
		public void CopyServerPart(Url url)
		{
			protocol = url.protocol;
			server = url.server;
		}
		#endregion
	}
}
