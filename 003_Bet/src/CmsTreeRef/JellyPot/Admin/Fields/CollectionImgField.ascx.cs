/*
 * Renders an editable list of image items for one collection field in the admin form and applies
 * edits posted back from the previous request. Both bind methods first set fName, then let
 * ZpracujZmeny read the hidden action and parameter inputs keyed by that name, run Add, SaveOrder
 * or Delete, and reload the collection if anything changed before binding it.
 * InternalBindCollection then renames the hidden inputs to match those keys, fills the repeater,
 * and wires the add and bulk-add buttons. The repeater calls ImgLink once per item, using the idx
 * counter and autosubmit flag that the bind resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

using Bet.AppBase.UI;
using GalviRen;

using Bet.JellyPot.UI;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot.Admin
{
    public class CollectionImgField : UserControl
    {

        //srdce ************************  controls  ************************

        protected Span lbFieldTitle;
        protected Span lbFieldDesc;

        protected Bet.AppBase.UI.SimpleRepeater rpCol;
        protected Div divContent;
        protected Div divNoContent;

        protected AdminSpan mAdd;
        protected AdminSpan mBulkAdd;
        protected Span lbImgTag;

        /// <summary>
        /// Posted action code: 1 adds items, 3 reorders, 9 deletes, and any other value does
        /// nothing.
        /// </summary>
        protected HiddenInt hAkce;
        protected Hidden hAkceParams;

        /// <summary>
        /// Running item index handed to each ImgLink call; reset to zero before every repeater
        /// bind.
        /// </summary>
        protected int idx;
        protected ImgItemFormat imgItemFormat;
        protected bool autosubmit;


        /// <summary>
        /// typePath and fName live in ViewState so they survive postbacks; fName is also the prefix
        /// of the posted action keys.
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


        //srdce ************************  events  ************************

        protected override void OnInit(EventArgs e)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Cleared before rendering so the rendered hidden inputs never repeat an action that
            // was already applied.
            hAkce.Value = 0;
            hAkceParams.Value = "";
        }


        //srdce ************************  bind  ************************

        public void BindCollection(Variable v, CollectionType fType)
        {
            typePath = v.typePath;
            fName = fType.fieldName;
            imgItemFormat = ImgItemFormat.Parse(fType.itemType, fType.itemFormat);

            Collection col = v.GetCollection(Glob.Lang, fType.fieldName);

            // The collection is read again after a change so the bound list shows the added,
            // deleted or reordered items.
            if (ZpracujZmeny(col, imgItemFormat))
                col = v.GetCollection(Glob.Lang, fType.fieldName);

            lbFieldTitle.Text = fType.Title;
            lbFieldDesc.Text = fType.Desc;

            InternalBindCollection(col, fType, imgItemFormat, false);
        }

        public void BindRootCollection(Collection col)
        {
            // Only collections whose type is a CollectionType can be bound here; anything else
            // throws.
            if (!(col.colType is CollectionType))
                throw new WrongImplementationException("Ex 97");

            CollectionType fType = (CollectionType)col.colType;
            // An empty typePath marks a root collection, which is read by name with Collection.Get
            // instead of through a variable.
            typePath = "";
            fName = col.colName;
            imgItemFormat = ImgItemFormat.Parse(fType.itemType, fType.itemFormat);
            Collection subCol = Collection.Get(Glob.Lang, col.colName);

            if (ZpracujZmeny(subCol, imgItemFormat))
                subCol = Collection.Get(Glob.Lang, col.colName);

            lbFieldTitle.Text = subCol.colType.Title;
            lbFieldDesc.Text = subCol.colType.Desc;

            InternalBindCollection(subCol, fType, imgItemFormat, true);
        }

        protected void InternalBindCollection(Collection col, CollectionType fType, ImgItemFormat itemFormat, bool asRoot)
        {
            // Hidden input IDs become fieldName + "-Action" and "-Params", the same form keys
            // ZpracujZmeny reads on the next postback, so renaming either side breaks the round
            // trip.
            hAkce.ID = fType.fieldName + "-Action";
            hAkceParams.ID = fType.fieldName + "-Params";
            idx = 0;
            autosubmit = asRoot;
            rpCol.DataSource = col;
            rpCol.DataBind();

            string parentPath = col.colPath.typePath;
            // Example: typePath "" and field "gallery" give "gallery"; otherwise the two parts are
            // joined by PathUtils.JoinVF.
            parentPath = parentPath == "" ? col.colPath.fieldName : PathUtils.JoinVF(parentPath, col.colPath.fieldName);
            mAdd.onclick = LinksUtils.VariableAddLink(col);
            mBulkAdd.onclick = LinksUtils.ColImgItemBulkAdd(parentPath, itemFormat.imgFieldName, fType.fieldName);

            bool imgType = col.itemType[itemFormat.imgFieldName].typeName == CmsFieldTypeName.Img;
            // Bulk add is shown only when the field type allows it and the item's image field
            // really has the Img type.
            mBulkAdd.Visible = fType.allowBulkAdd & imgType;


            hAkce.Value = 0;
            hAkceParams.Value = "";

            // Empty collections show the no-content block; of the non-empty ones, only the two
            // custom orderings get the sortable class.
            if (col.Count == 0)
            {
                divContent.Visible = false;
                divNoContent.Visible = true;
            }
            else
            {
                divContent.Visible = true;
                divNoContent.Visible = false;

                if (col.colType.defaultOrderType == DefaultOrderType.Custom || col.colType.defaultOrderType == DefaultOrderType.CustomDesc)
                    CssUtils.AddClass(divContent, "sortable");
            }
        }


        /// <summary>
        /// Returns true when the collection should be reloaded: always after an add or delete, and
        /// after a reorder only when the order really changed. The form keys depend on fName, so
        /// the caller must set it first.
        /// </summary>
        protected bool ZpracujZmeny(Collection col, ImgItemFormat itemFormat)
        {
            hAkce.Value = Conv.ToInt(Page.Request.Form[fName + "-Action"]);
            hAkceParams.Value = Conv.ToStringN(Page.Request.Form[fName + "-Params"]);

            bool updated = false;
            if (hAkce.Value == 1)
            {
                Add(col, itemFormat, hAkceParams.Value);
                updated = true;
            }
            else if (hAkce.Value == 3)
                updated = SaveOrder(col, hAkceParams.Value);
            else if (hAkce.Value == 9)
            {
                Delete(col, hAkceParams.Value);
                updated = true;
            }

            hAkce.Value = 0;
            hAkceParams.Value = "";
            return updated;
        }

        protected void Add(Collection col, ImgItemFormat itemFormat, string args)
        {
            if (args == "")
                return;

            // Each comma-separated id becomes a new empty item whose image field stores that id as
            // text; for example "12,15" adds two items.
            int[] addedIds = Strings.SplitToInt(args, ",");
            foreach (int id in addedIds)
            {
                Variable newVar = col.GetEmptyVariable(Glob.Lang);

                newVar.SetFieldValue(Glob.Lang, itemFormat.imgFieldName, id.ToString());

                col.Add(newVar, 0);
            }
        }

        protected void Delete(Collection col, string args)
        {
            if (args == "")
                return;

            // Only the first index in the list is used; the item at that position is deleted by
            // its id.
            int[] deletedIdxs = Strings.SplitToInt(args, ",");

            Variable v = col.GetByIndex(deletedIdxs[0]);
            col.Delete(v.id);
        }

        protected bool SaveOrder(Collection col, string args)
        {
            if (args == "")
                return false;

            // Builds the new order from the posted ids, skipping unknown and repeated ones, then
            // appends any old id left out. Example: old [5,7,9] with posted "9,5,42,9" gives
            // [9,5,7].
            int[] sortedIds = Strings.SplitToInt(args, ",");
            int[] oldIds = col.itemsIds;

            List<int> realSortedIds = new List<int>();

            foreach (int id in sortedIds)
                if (Arr.Contains(oldIds, id) && !realSortedIds.Contains(id))
                    realSortedIds.Add(id);

            foreach (int id in oldIds)
                if (!realSortedIds.Contains(id))
                    realSortedIds.Add(id);

            // After that merge the count must equal the old count; a mismatch throws.
            if (oldIds.Length != realSortedIds.Count)
                throw new WrongImplementationException("chybna implementace");

            bool orderChanged = false;
            for (int i = 0; i < oldIds.Length; i++)
                if (oldIds[i] != realSortedIds[i])
                {
                    orderChanged = true;
                    break;
                }

            // An unchanged order returns false, so nothing is resaved and the collection is not
            // reloaded.
            if (!orderChanged)
                return false;

            // For descending custom order the list is reversed, so the first shown item gets the
            // highest order value.
            if (col.colType.defaultOrderType == DefaultOrderType.CustomDesc)
                realSortedIds.Reverse();

            // Order values step by Glob.SorterSeed: with [9,5,7] and seed s, item 9 gets s, 5 gets
            // 2s and 7 gets 3s, and each item is resaved at once.
            int inc = Glob.SorterSeed;
            foreach (int id in realSortedIds)
            {
                Variable v = col.GetById(id);
                v.SetFieldValue(Language.Empty, "orderField", inc.ToString());
                v.Resave();

                inc += Glob.SorterSeed;
            }

            return true;
        }

        public bool Validate(CmsFieldType fType)
        {
            bool valid = true;

            return valid;
        }

        //srdce ************************  delegates  ************************

        protected string ImgLink(Variable v)
        {
            // idx++ passes the current index and then increments, so idx == 1 holds only while
            // building the first item; only that item receives autosubmit, and only for root
            // collections.
            return imgItemFormat.CreateItem(Glob.Lang, v, fName, idx++, autosubmit && idx == 1);
        }
    }
}
