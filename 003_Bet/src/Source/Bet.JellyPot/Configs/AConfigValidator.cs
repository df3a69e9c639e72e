using System;

using GalviRen;
using Bet.WebUtils;

using Bet.AppBase;

namespace Bet.JellyPot {
	internal abstract class AConfigValidator {

		protected Cfg cfgName;
		protected ErrCol errs;
		/// <summary>
		/// Errors from checks of outside files, kept only as warnings.
		/// </summary>
		ErrCol outerErrors; // chyby z kontroly vnějších souborů, evidují se jen jako varování

		protected bool skipOuterErrors;

		internal abstract void Verify(bool skipOuterErrors);

		// Přidá danou chybu do outerErrors, pokud je skipOuterErrors true
		// Do errors v opačném případě.
		protected void AddOuterErr(string errMsg, params object[] args)
		{
			AddOuterErr(string.Format(errMsg, args));
		}

		// Přidá danou chybu do outerErrors, pokud je skipOuterErrors true
		// Do errors v opačném případě.
		protected void AddOuterErr(string errMsg)
		{
			if (skipOuterErrors) outerErrors.Add(errMsg);
			else errs.Add(errMsg);
		}

		internal void ManifestErrors()
		{
			// Warnings are logged before the throw, so they are recorded even when the config also
			// fails.
			if (outerErrors.isErrs) {
				ErrorStruct jerr = new ErrorStruct(ErrType.CmsApplication, msg + " - Doplňkové kontroly.", Strings.Join(Environment.NewLine, outerErrors.errMsgs));
				ErrorUtils.EvidujChybu(jerr);
			}
			if (errs.isErrs) {
				throw new ConfigException(cfgName, msg, errs.errMsgs);
			}
		}

		string msg {
			get {
				string msg = null;
				// Any other Cfg value leaves msg null.
				if (cfgName == Cfg.Runtime) {
					msg = "Konfigurace běhu (runtime.config) nesplňuje potřebná pravidla.";
				}
				else if (cfgName == Cfg.Site) {
					msg = "Konfigurace proměnných (site.config) nesplňuje potřebná pravidla.";
				}
				else if (cfgName == Cfg.PageMap) {
					msg = "Konfigurace mapy stránek (pagemap.config) nesplňuje potřebná pravidla.";
				}
				else if (cfgName == Cfg.AddIns) {
					msg = "Konfigurace doplňků (addins.config) nesplňuje potřebná pravidla.";
				}
				return msg;
			}
		}

		protected AConfigValidator(Cfg cfgName)
		{
			this.cfgName = cfgName;
			errs = new ErrCol();
			outerErrors = new ErrCol();
		}

	}
}
