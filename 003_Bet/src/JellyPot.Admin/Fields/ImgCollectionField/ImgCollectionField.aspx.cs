/*
 * Shows and edits an ordered image collection of a variable. BindCollection reads the title,
 * description and useAlt flag from the site config, and applies any posted action through
 * ZpracujZmeny. It then rebinds the repeater and wires the bulk-add and bulk-delete controls. Add,
 * Edit, Delete and SaveOrder each handle one action code, and ImgLink renders each row.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using GalviRen;
using Bet.JellyPot;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin
{
	public partial class ImgCollectionField : System.Web.UI.UserControl
	{
        /// <summary>
        /// ImgLink increments this counter, so rows are numbered from 1. Edit subtracts 1 from the
        /// posted number to get the row index back.
        /// </summary>
        protected int idx;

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

		/// <summary>
		/// Set only by BindCollection from the config attribute, and passed on to ImgLink for each
		/// row.
		/// </summary>
		protected bool useAlt;
		

		protected override void OnInit(EventArgs e)
		{
		}

        protected override void OnLoad(EventArgs e)
		{
			this.divErr.Visible = false;
			this.lbErr.Text = "";
		}

		protected override void OnPreRender(EventArgs e)
		{
			hAkce.Value = 0;
			hAkceParams.Value = "";
		}

		public void BindCollection(Variable v, CmsFieldTypes.ImgCollectionType fType)
		{
			var title = SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/ImgCollection[@name=\"{1}\"]/@title", v.varType.name, fType.fieldName);
			var desc = SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/ImgCollection[@name=\"{1}\"]/@desc", v.varType.name, fType.fieldName);

			// An empty config title falls back to the field name.
			if (title == "")
			{
				title = fType.fieldName;
			}

			useAlt = Conv.ToBool(SiteConfig.Current.GetNodeValue("/Types/Type[@name=\"{0}\"]/ImgCollection[@name=\"{1}\"]/@useAlt",
				v.varType.name, fType.fieldName));

			this.lbFieldTitle.Text = title;
			this.lbFieldDesc.Text = desc;
			// These IDs must match the names ZpracujZmeny reads from Request.Form.
			this.hAkce.ID = fType.fieldName + "-Action";
			this.hAkceParams.ID = fType.fieldName + "-Params";

			this.typePath = v.typePath;
			this.fName = fType.fieldName;
			
			Collection col = v.GetCollection(Glob.Lang, fType.fieldName);
			if (ZpracujZmeny(col))
			{
				col = v.GetCollection(Glob.Lang, fType.fieldName);
			}

			this.idx = 0;
			this.rpCol.DataSource = col;
			this.rpCol.DataBind();

			((Div)mBulkAdd).onclick = LinksUtils.ImgColItemBulkAdd(this.typePath, this.fName);
			((Div)mBulkDelete).onclick = LinksUtils.ImgColItemBulkDelete(this.typePath, this.fName);

			this.mBulkAdd.Visible = true;
			// Bulk delete is shown only when the collection has items.
			this.mBulkDelete.Visible = col.Count > 0;

			JsUtils.RegisterJsVariableOnce("msgImgDeleteBulkConfirm", TextUtils.GetAdminText("Imgs/DeleteBulkConfirm"));
			JsUtils.RegisterJsVariableOnce("msgImgNoSelected", TextUtils.GetAdminText("Imgs/NoSelected"));
		}

        protected bool ZpracujZmeny(Collection col)
		{
			this.hAkce.Value = Conv.ToInt(this.Page.Request.Form[fName + "-Action"]);
			this.hAkceParams.Value = Conv.ToStringN(this.Page.Request.Form[fName + "-Params"]);
			bool saved = false;

			// Action codes: 1 adds comma-separated image IDs, 2 edits "imgID-rowNumber", 3
			// reorders, and 9 deletes comma-separated item IDs.
			if (this.hAkce.Value == 1)
			{
				Add(col, this.hAkceParams.Value);
				saved = true;
			}
			else if (this.hAkce.Value == 2)
			{
				string[] prms = this.hAkceParams.Value.Split('-');
				int imgID = Conv.ToInt(prms[0]);
				int idx = Conv.ToInt(prms[1]) - 1;
				Edit(col, idx, imgID);
				saved = true;
			}
            else if (hAkce.Value == 3)
            {
				// Reordering reports a save only when the order actually changed, so an unchanged
				// order does not trigger a reload.
				saved = SaveOrder(col, this.hAkceParams.Value);
			}
            else if (this.hAkce.Value == 9)
			{
				Delete(col, this.hAkceParams.Value);
				saved = true;
			}
			// The hidden fields are cleared here, and again in OnPreRender, so an action runs
			// once.
			this.hAkce.Value = 0;
			this.hAkceParams.Value = "";

			return saved;
		}

        protected void Add(Collection col, string args)
        {
			if (args == "") return;
			int[] imgIDs = Strings.SplitToInt(args, ",");

			// New items continue after the current maximum. For example, with a maximum M and
			// images "4,8", they get M + S and M + 2S, where S is SorterSeed.
			int sortSeed = col.GetMaxSortValue();

			foreach (int imgID in imgIDs)
			{
				Variable v = col.GetEmptyVariable(Glob.Lang);
				v.SetFieldValue(Glob.Lang, "item", imgID.ToString());
				sortSeed += Glob.SorterSeed;
				v.SetFieldValue(Glob.Lang, "orderField", sortSeed.ToString());
				col.Add(v, 0);
			}
		}

		protected void Edit(Collection col, int idx, int imgID)
		{
			Variable v = col.GetByIndex(idx);
			// An image ID of 0 removes the row instead of changing it.
			if (imgID == 0)
			{
				col.Delete(v.id);
				return;
			}
			v.SetFieldValue(Glob.Lang, "item", imgID.ToString());
			v.Save();
		}

		protected void Delete(Collection col, string args)
        {
			if (args == "") return;
			int[] idIDs = Strings.SplitToInt(args, ",");

			foreach (int varID in idIDs)
			{
				col.Delete(varID);
			}
		}

        /// <summary>
        /// Builds the final order from the posted IDs that belong to the collection, skipping
        /// duplicates. The remaining items are then appended in their existing order. For example,
        /// existing items 5, 7, 9 with a posted "9,5" give 9, 5, 7, with order values S, 2S and 3S.
        /// </summary>
        protected bool SaveOrder(Collection col, string selectedOrder)
        {
			if (selectedOrder == "") return false;
			int[] newOrder = Strings.SplitToInt(selectedOrder, ",");
			int[] origOrder = col.itemsIds;

			List<int> finalOrder = new List<int>();

			foreach (var selI in newOrder)
			{
				if (Arr.Contains(origOrder, selI) && !finalOrder.Contains(selI))
					finalOrder.Add(selI);
			}

			// ted projdu puvodni poradi, a to co uz ve finalOrder neni tam pridam
			foreach (var origI in origOrder)
			{
				if (!finalOrder.Contains(origI))
					finalOrder.Add(origI);
			}
			// This guards that the final list holds every existing item exactly once.
			if (origOrder.Length != finalOrder.Count)
			{
				throw new WrongImplementationException("chybna implementace");
			}

			// ted poznam, jestli se neco zmenilo
			bool changed = false;
			for (int i = 0; i < origOrder.Length; i++)
			{
				if (origOrder[i] != finalOrder[i])
				{
					changed = true;
					break;
				}
			}
			if (!changed) return false;

			int sortSeed = Glob.SorterSeed;

			foreach (var pg_id in finalOrder)
			{
				Variable v = col.GetById(pg_id);
				v.SetFieldValue(Language.Empty, "orderField", sortSeed.ToString());
				v.Resave();

				sortSeed += Glob.SorterSeed;
			}

			return true;
		}


		public bool Validate(CmsFieldType fType)
		{
			bool ok = true;

			// This reads the DataSource set in BindCollection, so BindCollection must run first in
			// the same request.
			if (fType.isRequired && ((Collection)this.rpCol.DataSource).Count == 0)
			{
				ok = false;
				this.divErr.Visible = true;
				this.lbErr.Text = TextUtils.GetAdminText("Validations/ImgCol");
			}

			CssUtils.ToggleClass(this.divItem, "error", !ok);

			return ok;
		}

        protected string ImgLink(Variable v)
        {
			return ImgItemFormat.ImgColCreateItem(Glob.Lang, v, typePath, fName, ++idx, useAlt, true);
        }
	}
}
