/*
 * Connects the CMS to the application lifecycle through AMainModule. At start it registers the
 * global object, the error handler and the texts factory. ConfigEvents then registers and verifies
 * the config chain, the script library version is set, and OnAfterConfigsLoad is raised. Each
 * request makes sure the configs are loaded, checks the request's registration (possibly
 * redirecting), and runs URL rewriting. At request end it checks that registered scripts were
 * actually output.
 */
using System;
using System.Reflection;
using System.Web;
using GalviRen;

using Bet.WebUtils;

using Bet.AppBase;
using Bet.AppBase.UI;

namespace Bet.JellyPot {
	public class CmsModule : AMainModule, IHttpModule {

		// Volá se po načtení a registraci konfigurací.
		public delegate void ConfigEventHandler();
		/// <summary>
		/// Raised at the end of App_Start_AfterConfigsLoad, after JsJellyLib is initialised;
		/// nothing happens when no handler is subscribed.
		/// </summary>
		public static event ConfigEventHandler OnAfterConfigsLoad;

		protected override void App_Start_RegisterAppParts()
		{
			RegisterGlob(new Glob.GlobBase());

			RegisterErrorHandler(new ErrorHandler());

			RegisterTextsFactory(new TextFactory());
		}

		protected override void App_Start_BeforeConfigsLoad()
		{
			ConfigEvents.BeforeConfigsLoad();
		}

		protected override void App_Start_AfterConfigsLoad()
		{
			ConfigEvents.AfterConfigsLoad();
			string v = RuntimeConfig.Current.GetNodeValue("/Settings/RunMode/@jsLibVersion");
			if (v == "" || v == "*") {
				AssemblyName asm = Assembly.GetAssembly(typeof(CmsException)).GetName();
				v = asm.Version.Build.ToString();
			}
			if (v == "0") v = null;
			JsUtils.versionNumber = v;
			Admin.JsJellyLib.Ini();

			OnAfterConfigsLoad?.Invoke();
		}

		protected override void App_BeginRequest(Object sender, EventArgs e)
		{
			Configs.Ensure();

			var regKey = Glob.ProjectUtils.VerifyRequest();
			// A redirect is considered only when VerifyRequest returned a key.
			if (regKey != null)
				Glob.ProjectUtils.RedirectIfNeeded(regKey);

			UrlRewriteModule.ProcessRequest();
		}

		protected override void App_EndRequest(Object sender, EventArgs e)
		{
			// Zkontrolovat, zda na stránce nejsou registrované skripty bez vloženého <jsTag>
			if (JsUtils.IsScripts()) {
				// In Develop mode, scripts registered without a jsTag stop the request with an
				// exception; in other modes they are only logged.
				if (Glob.runMode == RunMode.Develop) {
					throw new CmsException("Stránka je vázána na registraci js knihovny. Vložte do stránky control <je:jsTag> a/nebo před případným přesměrováním vymažte registrované JavaScripty.");
				}
				else {
					ErrorStruct jerr = new ErrorStruct(ErrType.CmsApplication, "Missing JsTag", "");
					ErrorUtils.EvidujChybu(jerr);
				}
			}
		}

		private static bool IsModuleLoaded()
		{
			bool ml = false;
			var modules = HttpContext.Current.ApplicationInstance.Modules;
			// Looks through all modules of the current application instance and returns true if
			// any of them is a CmsModule; it needs HttpContext.Current.
			foreach (string k in modules.Keys) {
				if (modules[k] is CmsModule) {
					ml = true;
				}
			}
			return ml;
		}

		// Overuje, zda je modul registrovan jako module v web.config. Pokud ne, hodi vyjimku.
		internal static void VerifyModuleLoad()
		{
			if (!IsModuleLoaded())
				throw new CmsException("V souboru web.config chybí registrace hlavního modulu JellyPot.");
		}

	}
}
