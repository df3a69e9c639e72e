using System;
using System.IO;
using System.Web;
using GalviRen;


//Implementuje vlastní vlastosti a požadavky multi-jazyčnosti do rewrite modulu (IUrlRewriteModule::OnBeginRequest) aplikací Publisher a Admin
namespace Bet.JellyPot
{
	/// <summary>
	/// <para>Base IHttpModule parsuj URL. Přepisuje na interní jméno. Registruje Glob.RewriteInfo a Glob.ShortRewriteInfo. Válá Glob.Url.</para>
	/// <para>Pokud je povolen cachování výsledné stránky, musí dědící třída přepsat výchozí hodnoty Cx.CachePage.* ve
	/// FirstInit/app_RequestStart a vytvořit cache profily (<see cref="Cx.CachePage">Cx.CachePage</see>).</para>
	/// </summary>
	public abstract class UrlRewriteModule : IHttpModule
	{

		protected static UrlRewriteModule _currentModule;
		protected abstract UrlRewriteModule GetCurrentModule();


		protected abstract Url MakeUrl(Language lang, Url siteUrl, Variable[] vars);


		protected abstract RewriteInfo ParseUrl(Url url);

	
		/// <summary>
		/// Vrací default implementaci (<see cref="NullUrlRewriteModule">NullUrlRewriteModule</see>) nebo custom implementaci,
		/// pokud je nastavena (její registrace).
		/// </summary>
		public static UrlRewriteModule Current
		{
			get
			{
				UrlRewriteModule result = _currentModule;
				if (result == null)
				{
					result = new NullUrlRewriteModule();
					_currentModule = result;
				}
				return result;
			}
		}


		/// <summary>
		/// Registruje se jako <c>UrlRewriteModule.Current</c> (registrace z <see cref="GetCurrentModule">GetCurrentModule</see>).
		/// </summary>
		public void Init(HttpApplication app)
		{
			app_Start();
		}


		public void Dispose()
		{ }
        

		/// <summary>Zaregistruje se jako to CURRENT</summary>
		protected void app_Start()
		{
			UrlRewriteModule newCurrent = GetCurrentModule();
			if (_currentModule != null && _currentModule.GetType() != newCurrent.GetType())
			{
				throw new CmsException("Není možná registrace více UrlRewrite modulů najednou.");
			}
			_currentModule = newCurrent;
		}


		internal static void ProcessRequest()
		{
			UrlRewriteModule module = UrlRewriteModule.Current;

			//Url - z urlpath s pathbase vyřazeným ...
			Url shortUrl = new Url(HttpContext.Current.Request);
			
			//Ulozeni Glob.shortRequestInfo. Do Glob.requestInfo se ulozi na konci tohoto callbacku
			RequestInfo.RegisterBeforeRewrite(shortUrl);

			//RewriteInfo
			RewriteInfo rwInfo;
			string requestPath = null;
			try
			{
				requestPath = HttpContext.Current.Server.MapPath(shortUrl.path);
			}
			catch (PathTooLongException) { ErrorPages.GoTo404(); }
			catch (NotSupportedException) { ErrorPages.GoTo404(); }
			catch(ArgumentException){ErrorPages.GoTo404(); }

			//admin
			if (shortUrl.pathWithoutApp.StartsWith_ext(Glob.AdminPath, Case.Insenzitive))
			{
				string langParam = Conv.ToStringN(shortUrl.query["l"]).ToLower();
				if (langParam != "" && !LangUtils.isLangDefined(langParam))
				{
					langParam = "";
				}
				if (langParam == "")
				{
					langParam = LangUtils.DefaultLang.name;
				}

				rwInfo = module.ParseAdminUrl(shortUrl, new Language(langParam));
				
				//v administraci vždy ignoruj internetové cache
				HttpContext.Current.Items[Cx.DisableCxCaching] = true;
			}
			//public
			else
			{
				rwInfo = module.ParseUrl(shortUrl);
				//automatické přesměrování na defaultní jazyk při existenci více jazyků a hledání proměnné kterou nemám v určeném jazyce
				if(LangUtils.isManyLangs && FileUtils.FileSize(requestPath) == 0)
				{
					rwInfo.url = rwInfo.url.GetTranslation(LangUtils.DefaultLang);
				}
			}

			//Washing up
			RequestInfo.RegisterAfterRewrite(rwInfo);
		}






		public Url CalculateUrl(Language lang, Url siteUrl)
		{
			return CalculateUrl(lang, siteUrl, null);
		}


		/// <summary>
		/// Kalkulace Glob.Url z Glob.ShortUrl bez protokolu a jména serveru a basepath.
		/// </summary>
		/// <param name="lang"></param>
		/// <param name="siteUrl"></param>
		/// <param name="vars"></param>
		/// <returns></returns>
		public Url CalculateUrl(Language lang, Url siteUrl, params Variable[] vars)
		{
			// jazyk z adresy má přednost, pokud je definován
			Language reqLang = new Language(siteUrl.langDir);
			if(LangUtils.isLangDefined(reqLang.name)) { lang = reqLang; }

			Url urlObj = MakeUrl(lang, siteUrl, vars);
			return urlObj;
		}


        /// <summary>
        /// Vytvoří RewriteInfo pro adresu administrace v daném jazyce.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="lang"></param>
        /// <returns></returns>
		protected virtual RewriteInfo ParseAdminUrl(Url url, Language lang)
		{
			RewriteInfo rwInfo = new RewriteInfo(url);
			rwInfo.lang = lang;
			return rwInfo;
		}
	}
}
