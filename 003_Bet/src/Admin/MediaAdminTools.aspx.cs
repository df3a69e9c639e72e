/*
 * Runs three media maintenance actions for a system administrator. A check of images and files
 * lists every problem found, a repair runs on both, and a trash run moves or deletes image files
 * according to the configured trash method. Each action clears the cache first and then writes a
 * title and a summary into labels that OnLoad blanks on every request. OnLoad also shows only the
 * description panel for the current trash method. SetErrCssClass styles single error entries by
 * severity.
 */
using System;
using System.Web;
using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.Admin {
	/// <summary>
	/// Nástroje pro správu média - hlavně kontrola a opravy.
	/// </summary>
	public class MediaAdminToolsPage : System.Web.UI.Page {

		#region controls

		protected System.Web.UI.WebControls.Button btCheck;
		protected System.Web.UI.WebControls.Button btRepair;
		protected Bet.AppBase.UI.Span lbCheckTitle;
		protected Bet.AppBase.UI.Span lbCheckDetails;
		protected Bet.AppBase.UI.SimpleRepeater rpLog;

		protected System.Web.UI.WebControls.Button btTrash;
		protected Bet.AppBase.UI.Span lbTrashTitle;
		protected Bet.AppBase.UI.Span lbTrashDetails;
		protected Bet.AppBase.UI.SimpleRepeater rpTrashLog;
		protected Bet.AppBase.UI.Div divTrashMove;
		protected Bet.AppBase.UI.Div divTrashDelete;

		#endregion

		#region Event Handlers

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			btCheck.Click += btCheck_Click;
			btRepair.Click += btRepair_Click;
			btTrash.Click += btTrash_Click;
		}

		protected override void OnLoad(EventArgs e) {
			// nestačí <meta> nastavené v admin/_Root.master
			PageUtils.Expires();
			HttpContext.Current.Server.ScriptTimeout = 900; // 900 = 15 minut
			if (!Glob.User.rights.isSysAdmin) SecureUtils.DenyAdmin();

			// způsob mazání obrázků
			if (Glob.TrashMethod == ImgTrasher.TrashMethod.Move) {
				divTrashDelete.Visible = false;
				divTrashMove.Visible = true;
			}
			else if (Glob.TrashMethod == ImgTrasher.TrashMethod.Delete) {
				divTrashDelete.Visible = true;
				divTrashMove.Visible = false;
			}

			lbCheckTitle.Text = "";
			lbCheckDetails.Text = "";
			lbTrashTitle.Text = "";
			lbTrashDetails.Text = "";
		}

		private void btCheck_Click(object sender, EventArgs e) {
			CacheUtils.ClearCache();
			// kontrolujeme obrázky a soubory
			ErrCol errs = new ErrCol();
			// Image and file problems are collected together, so the count in the summary covers
			// both.
			errs.Add(ImgCheckUtils.CheckAll());
			errs.Add(FileCheckUtils.CheckAll());

			// vypíšeme log
			rpLog.Visible = true;
			rpLog.DataSource = errs;
			rpLog.DataBind();

			// Sumarizace
			lbCheckTitle.Text = TextUtils.GetAdminText("/MediaAdminTools/Check/ResultTitle");
			if (errs.Count == 0) {
				lbCheckDetails.Text = TextUtils.GetAdminText("/MediaAdminTools/Check/ResultOk");
				lbCheckDetails.AddClass("resultOk");
			}
			else {
				// The total error count fills the format placeholder; no css class is added in
				// this branch.
				lbCheckDetails.Text = string.Format(TextUtils.GetAdminText("/MediaAdminTools/Check/ResultErr"), errs.Count);
			}
		}


		private void btRepair_Click(object sender, EventArgs e) {
			CacheUtils.ClearCache();
			bool ok = true;

			// opravujeme obrázky a soubory
			ok &= ImgCheckUtils.RepairAll();
			ok &= FileCheckUtils.RepairAll();

			// sumarizace
			rpLog.Visible = false;
			lbCheckTitle.Text = TextUtils.GetAdminText("/MediaAdminTools/Repair/ResultTitle");
			if (ok) {
				lbCheckDetails.Text = TextUtils.GetAdminText("/MediaAdminTools/Repair/ResultOk");
				lbCheckDetails.AddClass("resultOk");
			}
			else {
				lbCheckDetails.Text = TextUtils.GetAdminText("/MediaAdminTools/Repair/ResultErr");
				lbCheckDetails.AddClass("resultWarn");
			}
		}


		private void btTrash_Click(object sender, EventArgs e) {
			CacheUtils.ClearCache();
			ImgTrasher trasher = new ImgTrasher();
			trasher.Proceed();

			// detaily
			lbTrashDetails.Visible = true;
			string format = null;
			if(Glob.TrashMethod == ImgTrasher.TrashMethod.Move)
				format = TextUtils.GetAdminText("/MediaAdminTools/Delete/FilesMovedCount");
			else if(Glob.TrashMethod == ImgTrasher.TrashMethod.Delete)
				format = TextUtils.GetAdminText("/MediaAdminTools/Delete/FilesDeletedCount");
			// The reported count is files found minus errors, so 10 files with 2 errors shows 8.
			lbTrashDetails.Text = string.Format(format, trasher.countFiles - trasher.errs.Count);
			
			// With nothing to trash, the run counts as a success and the count line is hidden.
			if (trasher.countFiles == 0) {
				lbTrashTitle.Text = TextUtils.GetAdminText("/MediaAdminTools/Delete/NoFiles");
				lbTrashTitle.AddClass("resultOk");
				lbTrashDetails.Visible = false;
			}
			else if (trasher.errs.Count == 0) {
				switch (Glob.TrashMethod) {
					case ImgTrasher.TrashMethod.Move:
						lbTrashTitle.Text = TextUtils.GetAdminText("/MediaAdminTools/Delete/MoveOk");
						break;
					case ImgTrasher.TrashMethod.Delete:
						lbTrashTitle.Text = TextUtils.GetAdminText("/MediaAdminTools/Delete/DeleteOk");
						break;
					}
      			    lbTrashTitle.AddClass("resultOk");
			}
			else {
				switch (Glob.TrashMethod) {
					case ImgTrasher.TrashMethod.Move:
						lbTrashTitle.Text = TextUtils.GetAdminText("/MediaAdminTools/Delete/MoveErr");
						break;
					case ImgTrasher.TrashMethod.Delete:
						lbTrashTitle.Text = TextUtils.GetAdminText("/MediaAdminTools/Delete/DeleteErr");
						break;
					}
				lbTrashTitle.AddClass("resultErr");
			}

			// vypsání chyb
			rpTrashLog.DataSource = trasher.errs;
			rpTrashLog.DataBind();
		}

		#endregion

		/// <summary>
		/// Applies the same severity styling as the import page: ERR and WRN get a class and a
		/// tooltip, other types only a tooltip. The item is cast to Span to clear its text.
		/// </summary>
		protected void SetErrCssClass(ErrMsg errMsg, RpItem c) {
			// css
			if (errMsg.errType == ErrType.ERR) {
				c.AddClass("err");
				c.title = TextUtils.GetAdminText("/Misc/Log/Err");
				((Span)c).Text = ""; 
			}
			else if (errMsg.errType == ErrType.WRN) {
				c.AddClass("wrn");
				c.title = TextUtils.GetAdminText("/Misc/Log/Wrn");
				((Span)c).Text = ""; 
			}
			else {
				c.title = TextUtils.GetAdminText("/Misc/Log/Else");
				((Span)c).Text = ""; 
			}
			c.Allways = true;
		}
	}
}
