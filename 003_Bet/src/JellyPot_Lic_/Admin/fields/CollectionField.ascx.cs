/*
 * Admin control that lists a collection of variables in a repeater, with an add link and an
 * optional client-side filter box. Either BindCollection (a variable's field) or
 * BindRootCollection (a whole collection) must run first: each sets rpName, itemFormat and
 * withFilter, which IniFilter, CalcText and PisAtts then use. Because rpName also builds the
 * repeater, filter and row IDs, several collection fields on one page stay distinct.
 */
using System;
using System.Web;
using System.Web.UI;
using Bet.AppBase.UI;
using Bet.JellyPot.CmsFieldTypes;
using GalviRen;

namespace Bet.JellyPot.Admin
{
    public partial class CollectionField : UserControl
    {
        /// <summary>
        /// Kept in view state so the repeater and filter IDs stay the same across postbacks.
        /// </summary>
        protected string rpName
        {
            get { return Conv.ToStringN(ViewState["rpName"]); }
            set { ViewState["rpName"] = value; }
        }

        /// <summary>
        /// itemFormat and withFilter are plain fields, not kept across postbacks, and are set only
        /// by the bind methods.
        /// </summary>
        protected string itemFormat;

        protected bool withFilter;

        protected override void OnInit(EventArgs e)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
        }

        public void BindCollection(Variable v, CollectionType fType)
        {
            IVarCollection iCol = v.GetCollection(Glob.Lang, fType.fieldName);
            // Only the concrete Collection type is supported, because item format, type info and
            // the add link need it.
            if (!(iCol is Collection)) throw new WrongImplementationException("Ex 45");
            Collection col = (Collection)iCol;

            rpName = fType.fieldName;
            itemFormat = col.itemFormat;
            rpCol.ID = rpName;

            IniFilter(col);

            rpCol.DataSource = col;
            rpCol.DataBind();

            lbFieldTitle.Text = fType.Title;
            lbFieldDesc.Text = fType.Desc;

            lbAdd.onclick = LinksUtils.VariableAddLink(col);
        }

        public void BindRootCollection(Collection col)
        {
            Collection realCol = null;
            // A collection type with a category field is loaded filtered to the category held in
            // the user's preferences for that collection.
            if (col.colType.categoryField != "")
            {
                ReferenceType fType = (ReferenceType)col.colType.itemType[col.colType.categoryField];
                UserPrefsSet.CollectionCategorization catPrefs = UserPrefs.Current.colCategorization(col.colName);
                int refVarID = catPrefs.categoryID;

                realCol = Collection.Get(Glob.Lang, col.colName, col.colType.categoryField, refVarID);
            }
            else
            {
                realCol = Collection.Get(Glob.Lang, col.colName);
            }

            // The fixed name "col" means a page should hold only one root collection for its IDs
            // to stay unique.
            rpName = "col";
            itemFormat = realCol.itemFormat;
            rpCol.ID = rpName;

            IniFilter(realCol);

            rpCol.DataSource = realCol;
            rpCol.DataBind();

            lbFieldTitle.Text = realCol.colType.Title;
            lbFieldDesc.Text = realCol.colType.Desc;

            lbAdd.onclick = LinksUtils.VariableAddLink(realCol);
        }

        protected void IniFilter(Collection col)
        {
            // The filter shows only when the type allows it and there are more than two items; 3
            // items gives a filter, 2 gives none.
            withFilter = col.colType.withFilter && col.Count > 2;
            divFilter.Visible = withFilter;
            txFilter.setAtt("autocomplete", "off");

            string hintTxt = TextUtils.GetAdminText("/Variables/Filter");
            txFilter.setAtt("placeholder", hintTxt);

            // The IDs get the rpName suffix and are written out so the script started below can
            // find this field's filter box and error block.
            txFilter.ID = "txFilter-" + rpName;
            txFilter.writeID = true;
            txFilter.Value = "";

            if (withFilter) JsUtils.OnDocumentReady("BetJs.Jelly.Admin.FilterIni('" + rpName + "');");

            divFilterErr.writeID = true;
            divFilterErr.ID = "divFilterErr-" + rpName;
        }

        protected override void OnPreRender(EventArgs e)
        {
            JsJellyLib.CollectionsLib.Register();
            JsUtils.RegisterJsVariableOnce("captionBtRowEdit", TextUtils.GetAdminText("Variables/BtRowEdit"));
        }

        /// <summary>
        /// Gives meaningful text only after a bind method has set itemFormat.
        /// </summary>
        protected string CalcText(Variable v)
        {
            return VarUtils.ItemFormat(Glob.Lang, v, itemFormat);
        }

        /// <summary>
        /// Every row gets the variable name as data-v; with the filter on, rpName "col" and item
        /// index 3 give row ID "col-3" and class "fcol".
        /// </summary>
        protected void PisAtts(Variable v, RpRow c)
        {
            c.setAtt("data-v", v.name);

            if (withFilter)
            {
                IDataContainer dc = ControlUtils.DataContainer(c);
                if (dc != null)
                {
                    c.ID = string.Format("{0}-{1}", rpName, dc.ItemIndex);
                }

                CssUtils.AddClass(c, "f" + rpName);
            }
        }
    }
}
