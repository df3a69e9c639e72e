/*
 * Shows and edits an ordered collection of file items on a variable or on a root collection. Each
 * bind method renames the hidden action fields and applies any action posted by client script
 * through ZpracujZmeny. It reloads the collection if something was saved, then binds the repeater.
 * The repeater callbacks give each row data attributes that the script echoes back in later posts.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using GalviRen;
using Bet.JellyPot;
using Bet.JellyPot.CmsFieldTypes;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin
{
	public partial class FileCollectionField : System.Web.UI.UserControl
	{
        /// <summary>
        /// Row counter. WriteAtts increments it, so rows get 1-based data-idx values, while the add
        /// button gets 0.
        /// </summary>
        protected int idx;
        protected string rpName;

		/// <summary>
		/// Kept in ViewState so the type path and field name survive postbacks.
		/// </summary>
		public string typePath
		{
			get { return (string)ViewState["typePath"]; }
			set { ViewState["typePath"] = value; }
		}

		public string fName
		{
			get { return (string)ViewState["fName"]; }
			set { ViewState["fName"] = value; }
		}


		protected override void OnLoad(EventArgs e)
		{
			JsJellyLib.FileCollection.Register();

			this.divErr.Visible = false;
			this.lbErr.Text = "";
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Clears the action fields after they have been processed, so the same action is not
			// posted again on the next request.
			hAkce.Value = 0;
			hAkceParams.Value = "";
		}

		public void BindCollection(Variable v, FileCollectionType fType)
		{
			this.lbFieldTitle.Text = fType.Title;
			this.lbFieldDesc.Text = fType.Desc;

			this.typePath = v.typePath;
			this.fName = fType.fieldName;

			RenameHiddenFields(this.fName);

			Collection col = v.GetCollection(Glob.Lang, fType.fieldName);
			// ZpracujZmeny may change the stored items, so the collection is read again before
			// binding.
			if (ZpracujZmeny(col))
			{
				col = v.GetCollection(Glob.Lang, fType.fieldName);
			}

			this.idx = 0;
			this.rpCol.DataSource = col;
			this.rpCol.DataBind();

			// The add button carries index 0, which ZpracujZmeny treats as a request to append a
			// new item.
			AddIdAtts(lbAdd, 0, 0);
		}

		public void BindRootCollection(Collection c)
        {
			Collection col = Collection.Get(Glob.Lang, c.colName);

			this.lbFieldTitle.Text = c.colType.Title;
			this.lbFieldDesc.Text = c.colType.Desc;

			RenameHiddenFields(c.colName);

			this.typePath = "";
			this.fName = c.colName;

			if (ZpracujZmeny(col))
			{
				col = Collection.Get(Glob.Lang, col.colName);
			}

			this.idx = 0;
			this.rpCol.DataSource = col;
			this.rpCol.DataBind();

			AddIdAtts(lbAdd, 0, 0);
		}

		/// <summary>
		/// Gives the hidden fields and the repeater IDs built from the collection name.
		/// ZpracujZmeny reads Request.Form with the same names.
		/// </summary>
		protected void RenameHiddenFields(string rpName)
        {
			this.rpName = rpName;
			this.hAkce.ID = rpName + "-Action";
			this.hAkceParams.ID = rpName + "-Params";
			this.hSelected.ID = rpName + "-selected";
			this.rpCol.ID = rpName;
			JsUtils.RegisterJsVariable(rpName + "Asel", new int[0]);
		}

		protected bool ZpracujZmeny(Collection col)
		{
			this.hAkce.Value = Conv.ToInt(this.Page.Request.Form[fName + "-Action"]);
			this.hAkceParams.Value = Conv.ToStringN(this.Page.Request.Form[fName + "-Params"]);
			bool saved = false;

			// Action 2 receives parameters in the form "fileId-idx", where idx is 1-based. An idx
			// of 0 adds a new item with that file. A fileId of 0 deletes row idx. Any other pair
			// replaces the file in that row.
			if (hAkce.Value == 2)
			{
				string[] prms = this.hAkceParams.Value.Split('-');
				int fileId = Conv.ToInt(prms[0]);
				int idx = Conv.ToInt(prms[1]);

				if (idx == 0)
				{
					Variable v = col.GetEmptyVariable(Glob.Lang);
					v.SetFieldValue(Glob.Lang, "item", fileId.ToString());
					col.Add(v, 0);
				}
				else if (fileId == 0)
				{
					Variable v = col.GetByIndex(idx - 1);
					col.Delete(v.id);
				}
				else
				{
					Variable v = col.GetByIndex(idx - 1);
					v.SetFieldValue(Glob.Lang, "item", fileId.ToString());
					v.Save();
				}
				saved = true;
			}
			else if (this.hAkce.Value == 3)
			{
				this.hSelected.Value = Conv.ToString(this.Page.Request.Form[this.hSelected.ID]);
				int[] selIDs = Strings.SplitToInt(this.hSelected.Value, "^^");
				int zaID = Conv.ToInt(this.hAkceParams.Value);
				ZpracujZmenuPoradi(col, zaID, selIDs);
				saved = true;
			}


			return saved;
		}

		/// <summary>
		/// Marks each item -1 if it is unselected and at or before zaID, 0 if it is selected, and 1
		/// if it is unselected and after zaID. An zaID of -1 marks every unselected item 1. Ranks
		/// are then handed out group by group. For example, with items 10, 20, 30, 40, 40 selected
		/// and zaID 10, the marks are [-1, 1, 1, 0] and the new order is 10, 40, 20, 30.
		/// </summary>
		protected void ZpracujZmenuPoradi(Collection col, int zaID, int[] selIDs)
		{
			string nm = "orderField";

			// vyplnim pole kam budu ukladat zmeny
			int[] origIDs = new int[col.Count];

			bool s = false;
			if (zaID == -1)
			{
				s = true;
			}
			for (int n1 = 0; n1 < origIDs.Length; n1++)
			{
				Variable v = col[n1];
				if (Arr.Contains(selIDs, v.id))
					origIDs[n1] = 0;
				else if (!s)
					origIDs[n1] = -1;
				else
					origIDs[n1] = 1;

				// The flag is set after this item is marked, so the zaID item itself stays in the
				// -1 group.
				if (v.id == zaID) s = true;
			}

			// prepocitat indexy - prvni jsou neoznacene (se znamenkem -)
			int[] newIDs = new int[col.Count];
			int newIDsSeed = 0;
			for (int n1 = 0; n1 < origIDs.Length; n1++)
			{
				if (origIDs[n1] == -1)
				{
					newIDs[n1] = newIDsSeed++;
				}
			}
			// pak, ktere se pridaji na nahore
			for (int n1 = 0; n1 < origIDs.Length; n1++)
			{
				if (origIDs[n1] == 0)
				{
					newIDs[n1] = newIDsSeed++;
				}
			}
			// nakonec, ktere se pridaji dole
			for (int n1 = 0; n1 < origIDs.Length; n1++)
			{
				if (origIDs[n1] == 1)
				{
					newIDs[n1] = newIDsSeed++;
				}
			}

			// This guards that every item received exactly one rank.
			if (newIDsSeed != col.Count)
			{
				throw new WrongImplementationException("Chybna implementace");
			}

			// ulozit data do DB
			for (int n1 = 0; n1 < newIDs.Length; n1++)
			{
				Variable v = col[n1];
				// The order value is (rank + 1) × SorterSeed, so the first item gets SorterSeed.
				v.SetFieldValue(Language.Empty, nm, ((newIDs[n1] + 1) * Glob.SorterSeed).ToString());
				v.Resave();
			}
		}

		public bool Validate(CmsFieldType fType)
		{
			bool ok = true;

			// This reads the repeater's DataSource, which only the bind methods set. A bind must
			// therefore run earlier in the same request.
			if (fType.isRequired && ((Collection)this.rpCol.DataSource).Count == 0)
			{
				ok = false;
				this.divErr.Visible = true;
				this.lbErr.Text = TextUtils.GetAdminText("Validations/FileCol");
			}

			CssUtils.ToggleClass(this.divItem, "error", !ok);

			return ok;
		}


		protected void AddIdAtts(Div c, int idx, int fileId)
		{
			c.setAtt("data-fileId", fileId.ToString());
			c.setAtt("data-typePath", PathUtils.PrelozNaTecky(typePath));
			c.setAtt("data-fieldName", fName);
			c.setAtt("data-idx", idx.ToString());
		}

		protected void WriteAtts(Variable v, RpRow c)
		{
			var dt = ControlUtils.DataContainer(c);
			if (dt != null)
            {
				// The row ID combines the repeater name with the row's item index.
				c.ID = string.Format("{0}-{1}", rpName, dt.ItemIndex);
			}
			int fileId = Conv.ToInt(v.GetField("item").Value(Glob.Lang));
			AddIdAtts(c, ++idx, fileId);
		}

		protected void EmptyRow(object o, RpRow c)
        {
			// Uses a fixed suffix for the empty-collection row.
			c.ID = string.Format("{0}-9999", rpName);
		}
	}
}
