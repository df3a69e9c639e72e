/*
 * Serves stored files through one of three query-string routes: i carries a plain file ID for
 * editors, f the same ID encoded with codeMask for user links, and v a variable field whose value
 * holds the file ID. Each route resolves a FileInfo, applies its own access test and hands the
 * file to SecureFileDownload.ZasliFile. Failures answer 404 or 403 through AnswerNotFound and
 * AnswerForbidden, and m=2 asks for the file to be opened directly.
 */
#region Using directives

using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

using GalviRen;
using Bet.AppBase;
using Bet.AppBase.UI;
using Bet.JellyPot;
using Bet.JellyPot.UI;

#endregion

namespace Bet.JellyPot.Admin {
	public class FileGet: Page {
		#region Declarations
		/// <summary>
		/// Used by both LinkForUsers and GetAsUser, so a link encoded with one value decodes only
		/// with the same value.
		/// </summary>
		protected const string codeMask = "slkafzgnodpbyhei";

		#endregion

		#region Methods (static)
		public static string LinkForEditors(int fileID) {
			return string.Format("{0}{1}/fileGet.aspx?i={2}", Glob.AppPath, Glob.AdminPath, fileID);
		}

		public static string LinkForUsers(int fileID, bool directOpen) {
			string mode = directOpen ? "&m=2" : "";
			// The f parameter carries only the encoded ID, never the plain number used by editor
			// links.
			string fileSID = Crypto.CodeInt9(fileID, codeMask);
			return string.Format("{0}{1}/fileGet.aspx?f={2}{3}", Glob.AppPath, Glob.AdminPath, fileSID, mode);
		}
		#endregion

		#region Methods
		override protected void OnInit(EventArgs e) {
			int fileID = Conv.ToInt(Page.Request.QueryString["i"]);
			string fileSID = Conv.ToStringN(Page.Request.QueryString["f"]);

			// Routes are checked in order: a positive i wins over f, and v is used only when i is
			// not positive and f is empty.
			if (fileID > 0) {
				GetAsAdmin(fileID);
			}
			else if (fileSID != "") {
				bool directOpen = Conv.ToInt(Page.Request.QueryString["m"]) == 2;
				GetAsUser(fileSID, directOpen);
			}
			else {
				string fieldName = Conv.ToStringN(Page.Request.QueryString["v"]);
				fieldName = PathUtils.PrelozNaZavorky(fieldName);
				bool directOpen = Conv.ToInt(Page.Request.QueryString["m"]) == 2;
				GetAsUserOld(fieldName, directOpen);
			}
		}

		protected void GetAsAdmin(int fileID) {
			// secure
			if (!Glob.User.rights.isEditor) AnswerForbidden();

			// read info
			FileInfo fileInfo = FileInfo.Get(fileID);
			if (fileInfo == null) AnswerNotFound();

			// test rights
			bool isUnvalid = FileFieldRights.CalculateGetRights(fileInfo);
			if (!isUnvalid) AnswerForbidden();

			// write file
			ZasliSoubor(fileInfo);
		}

		protected void GetAsUser(string fileSID, bool directOpen) {
			int fileID = 0;
			try {
				// A malformed f is swallowed and leaves fileID at 0, so the lookup below runs with
				// 0.
				fileID = Crypto.DecodeInt9(fileSID, codeMask);
			} catch { }

			// read info
			FileInfo fileInfo = FileInfo.Get(fileID);
			if (fileInfo == null) AnswerNotFound();

			// test if varID exists
			Variable varInst = Variable.GetById(fileInfo.varID, NotFoundMode.ReturnNull);
			if (varInst == null) AnswerNotFound();

			//based on secureString - from cms without user login
			bool isUnvalid = !fileInfo.isOnSecurePath || (fileInfo.isOnDefaultSecurePath && Glob.runMode == RunMode.Debug);
			if (!isUnvalid) AnswerNotFound();

			// write file
			ZasliSoubor(fileInfo, directOpen);
		}

		protected void GetAsUserOld(string fieldName, bool directOpen) {

			string[] vf = PathUtils.SplitVF(fieldName);
			Variable varInst = null;
			int fileID = 0;
			try {
				varInst = Variable.Get(vf[0]);
				fileID = Conv.ToInt(varInst.GetField(vf[1]).Value(Glob.Lang));
			} catch { }
			if (varInst == null || fileID == 0) AnswerNotFound();

			FileInfo fileInfo = FileInfo.Get(fileID);
			// Files on a secure path are dropped here, so ZasliSoubor answers 404 exactly as for a
			// missing file.
			if (fileInfo != null && fileInfo.isOnSecurePath) {
				fileInfo = null;
			}

			// write file
			ZasliSoubor(fileInfo, directOpen);
		}

		private void ZasliSoubor(FileInfo fileInfo) {
			ZasliSoubor(fileInfo, false);
		}

		private void ZasliSoubor(FileInfo fileInfo, bool directOpen) {
			if (fileInfo == null) AnswerNotFound();

			SecureFileDownload.ZasliFile(fileInfo, directOpen);
		}

		private void AnswerNotFound() {
			// Buffered output is cleared so the response carries only the status and its short
			// text.
			Page.Response.Clear();
			Page.Response.Expires = 0;
			Page.Response.StatusCode = 404;
			Page.Response.Write("404 - File not found");
			RedirectUtils.End();
		}

		private void AnswerForbidden() {
			Page.Response.Clear();
			Page.Response.Expires = 0;
			Page.Response.StatusCode = 403;
			Page.Response.Write("403 - Forbidden");
			RedirectUtils.End();
		}

		#endregion
	}
}
