/*
 * An ASP.NET user control that lists one CMS collection, as a flat list or a tree, with an
 * optional text filter and drag-style reordering. A host first calls BindFieldCollection or
 * BindRootCollection to set the collection and the ID prefix. On each load the control renames its
 * hidden inputs with that prefix and reads the client's pending action from the posted form. For a
 * move action it rewrites the sort values of the selected items and clears the data cache. Only
 * then does it load the collection again and bind it to the repeater.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

using Bet.AppBase.UI;
using GalviRen;

using Bet.JellyPot.UI;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot.Admin
{
    public class CollectionTreeField : UserControl
    {

        //srdce ************************  controls  ************************


        protected Span lbFieldTitle;
        protected Span lbFieldDesc;

        protected Div divFilter;
        protected Input txFilter;
        protected Div divFilterErr;

        protected Span lbAdd;
        protected Div divTreeControls;
        protected Span lbDoleva;
        protected Span lbDoprava;
        protected Bet.AppBase.UI.TreeRepeater rpMain;

        /// <summary>
        /// Hidden inputs posted by client script: akce is the action code (1 means move), selected
        /// holds item ids joined by "^^", target is the row index to drop after, and parent is the
        /// id of the destination parent.
        /// </summary>
        protected HiddenInt akce;
        protected Hidden selected;
        protected HiddenInt target;
        protected HiddenInt parent;

        /// <summary>
        /// Counts calls to PisPrvni, so only the first placeholder row is rendered.
        /// </summary>
        protected int prvniIdx;
        protected string itemFormat;

        protected string colName;
        protected ICmsCollectionType colType;
        protected bool withFilter;


        /// <summary>
        /// Kept in ViewState because every client-side ID and script call is keyed on it, and it
        /// must stay the same across postbacks.
        /// </summary>
        protected string rpName
        {
            get { return Conv.ToStringN(ViewState["rpName"]); }
            set { ViewState["rpName"] = value; }
        }

        protected string sortFieldName
        {
            // Integer sort value stored language-neutral (Language.Empty); moving items only
            // rewrites this field.
            get { return "orderField"; }
        }



        //srdce ************************  events  ************************

        protected override void OnInit(EventArgs e)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            // Used when no Bind method has set a name: a random five-letter prefix.
            if (rpName == "")
                rpName = Crypto.RndString("abcdefghijklmnopqrstuvwxyz", 5);
            // Must run before reading Request.Form, because the posted keys are the renamed IDs.
            RenameControls();

            akce.Value = Conv.ToInt(Page.Request.Form[akce.ID]);
            target.Value = Conv.ToInt(Page.Request.Form[target.ID]);
            parent.Value = Conv.ToInt(Page.Request.Form[parent.ID]);
            selected.Value = Conv.ToStringN(Page.Request.Form[selected.ID]);

            if (akce.Value == 1)
            {
                int[] sel = Arr.SplitToInt(selected.Value, "^^");
                if (sel.Length > 0)
                    ZpracujPosunNahoruDolu(target.Value, parent.Value, sel);
            }
            // Cleared so the re-rendered hidden field does not repeat the move on the next
            // postback.
            akce.Value = 0;


            CreateContent();
        }

        protected void RenameControls()
        {
            akce.ID = rpName + "-akce";
            target.ID = rpName + "-target";
            parent.ID = rpName + "-parent";
            selected.ID = rpName + "-selected";
            rpMain.ID = rpName;
        }


        //srdce ************************  bind  ************************

        public void BindFieldCollection(Variable v, CollectionType fType)
        {
            lbFieldTitle.Text = fType.Title;
            lbFieldDesc.Text = fType.Desc;
            // colName and colType are plain fields, not ViewState, so one Bind method must be
            // called on every request before OnLoad.
            colName = PathUtils.JoinVF(v.name, fType.fieldName);
            colType = fType;
            rpName = fType.fieldName;
        }

        public void BindRootCollection(Collection col)
        {
            lbFieldTitle.Text = col.colType.Title;
            lbFieldDesc.Text = col.colType.Desc;
            colName = col.colName;
            colType = col.colType;
            // With a fixed prefix, two root collections on one page would share IDs.
            rpName = "col";
        }

        protected void CreateContent()
        {
            Collection col = GetOrderedCollection();

            IniFilter(col);

            itemFormat = col.itemFormat;
            rpMain.DataSource = col;
            rpMain.DataBind();
            // The left/right tree buttons only make sense for tree-ordered collections.
            divTreeControls.Visible = colType.defaultOrderType == DefaultOrderType.Tree;


            lbAdd.onclick = LinksUtils.VariableAddLink(col);
        }

        protected Collection GetOrderedCollection()
        {
            Collection col;
            if (colType.defaultOrderType == DefaultOrderType.Tree)
                col = Collection.GetTree(Glob.Lang, colName);
            else if (colType.categoryField != "")
            {
                ReferenceType rType = (ReferenceType)colType.itemType[colType.categoryField];
                // The listed category is the one the current user last picked for this collection.
                UserPrefsSet.CollectionCategorization catOption = UserPrefs.Current.colCategorization(colName);
                int idx = catOption.categoryID;
                col = Collection.Get(Glob.Lang, colName, colType.categoryField, idx);
            }
            else
                col = Collection.Get(Glob.Lang, colName);

            return col;
        }

        protected void IniFilter(Collection col)
        {
            // The filter is shown only when the type enables it and there are at least three
            // items.
            withFilter = colType.withFilter && col.Count > 2;
            divFilter.Visible = withFilter;
            txFilter.setAtt("autocomplete", "off");
            string hint = TextUtils.GetAdminText("/Variables/Filter");
            txFilter.setAtt("placeholder", hint);


            // Suffixing with rpName lets the filter script find this instance's box and error div.
            txFilter.ID = "txFilter-" + rpName;
            txFilter.writeID = true;
            txFilter.Value = "";
            if (withFilter)
                JsUtils.OnDocumentReady("BetJs.Jelly.Admin.FilterIni('" + rpName + "');");

            divFilterErr.writeID = true;
            divFilterErr.ID = "divFilterErr-" + rpName;
        }


        //srdce ************************  render  ************************

        protected override void OnPreRender(EventArgs e)
        {
            JsJellyLib.CollectionsLib.Register();
            // Empty selection array that the collection scripts fill on the client under rpName +
            // "Asel".
            JsUtils.RegisterJsVariable(rpName + "Asel", new int[] { });

            lbDoleva.onclick = string.Format("BetJs.Jelly.TreeCol.MoveLeft('{0}');", rpName);
            lbDoprava.onclick = string.Format("BetJs.Jelly.TreeCol.MoveRight('{0}');", rpName);
        }


        //srdce ************************  work  ************************

        protected void ZpracujPosunNahoruDolu(int cilovyIdx, int parentId, int[] sel)
        {
            Collection col = GetOrderedCollection();
            Variable parent = col.GetById(parentId);
            // int.MaxValue is the ID suffix of the placeholder row, so dropping on it means before
            // the first item.
            if (cilovyIdx == int.MaxValue)
                cilovyIdx = -1;

            // After clamping, -1 means before every row and Count - 1 means after the last one.
            cilovyIdx = Ints.MoveToInterval(cilovyIdx, -1, col.Count - 1);

            // These are the sort values of the nearest unselected siblings under parentId on each
            // side of the drop point. Either is 0 when there is no such sibling.
            int predchozi = Predchozi(col, parentId, cilovyIdx, sel);
            int nasledujici = Nasledujici(col, parentId, cilovyIdx, sel);

            if (col.colType.defaultOrderType == DefaultOrderType.CustomDesc)
            {
                int tmp = predchozi;
                predchozi = nasledujici;
                nasledujici = tmp;
                col.Reverse();
                // Mirrors the gap position for the reversed list. With Count 5, the gap after
                // index 1 becomes the gap after index 2.
                cilovyIdx = col.Count - 2 - cilovyIdx;
            }

            int inc = Glob.SorterSeed;
            bool rebuild = false;
            // With no following sibling, items are appended at steps of Glob.SorterSeed. With
            // predchozi 100, nasledujici 200 and 3 selected, inc is 100 / 4 = 25, giving 125, 150
            // and 175.
            if (nasledujici != 0)
            {
                if (nasledujici - predchozi >= sel.Length + 1)
                    inc = (nasledujici - predchozi) / (sel.Length + 1);
                else
                    rebuild = true;
            }

            int nextval = predchozi + inc;
            // When rebuild is set, inc stays SorterSeed, so the last moved item gets predchozi +
            // n*SorterSeed. Later siblings are pushed from one step above that.
            int minVal = predchozi + (sel.Length + 1) * Glob.SorterSeed;


            int i = 0;
            foreach (Variable v in col)
            {
                if (Arr.Contains(sel, v.id))
                {
                    // An item that is an ancestor of the new parent is left where it is, so
                    // nothing is moved under its own descendant.
                    if (parent != null)
                        if (Arr.Contains(parent.treeInfo.parents, v.id))
                        {
                            i++;
                            continue;
                        }

                    v.SetFieldValue(Language.Empty, sortFieldName, nextval.ToString());
                    v.Resave(parentId);
                    nextval += inc;
                }
                else if (i > cilovyIdx && v.treeInfo.parentId == parentId && rebuild)
                {
                    // During a rebuild, later siblings are raised to minVal in SorterSeed steps.
                    // The first sibling already at or above minVal ends the rebuild, because
                    // everything after it is already in order.
                    int value = (int)v.GetField(sortFieldName).RealValue(Language.Empty);
                    if (value < minVal)
                    {
                        v.SetFieldValue(Language.Empty, sortFieldName, minVal.ToString());
                        v.Resave();
                        minVal += Glob.SorterSeed;
                    }
                    else
                        rebuild = false;
                }

                i++;
            }

            // Cached collections would otherwise still show the old order.
            DataCacheManager.ClearCache();
        }

        protected int Predchozi(Collection col, int parentId, int idx, int[] sel)
        {
            int value = 0;
            // Starts at idx itself, so with idx -1 the loop never runs and the result is 0.
            for (int i = idx; i >= 0; i--)
            {
                Variable v = col[i];

                if (Arr.Contains(sel, v.id))
                    continue;

                if (v.treeInfo.parentId == parentId)
                {
                    value = (int)v.GetField(sortFieldName).RealValue(Language.Empty);
                    break;
                }

            }
            return value;
        }

        protected int Nasledujici(Collection col, int parentId, int idx, int[] sel)
        {
            int value = 0;
            // Starts just after idx. Ids in sel are skipped, so moved items never count as
            // neighbours.
            for (int i = idx + 1; i < col.Count; i++)
            {
                Variable v = col[i];

                if (Arr.Contains(sel, v.id))
                    continue;

                if (v.treeInfo.parentId == parentId)
                {
                    value = (int)v.GetField(sortFieldName).RealValue(Language.Empty);
                    break;
                }
            }
            return value;
        }


        //srdce ************************  delegates  ************************


        protected string CalcText(Variable v)
        {
            return VarUtils.ItemFormat(Glob.Lang, v, itemFormat, false);
        }

        protected void PisPrvni(Variable v, Bet.AppBase.UI.RpItem c)
        {

            // Only the first row is visible. Its ID ends in int.MaxValue, which
            // ZpracujPosunNahoruDolu maps to "before the first item".
            if (prvniIdx++ == 0)
            {
                c.ID = string.Format("{0}-{1}", rpName, int.MaxValue);
                c.writeID = true;
            }
            else
                c.Visible = false;

            c.Text = VarUtils.EmptyRowFormat(itemFormat, "&nbsp;", true);
        }



        protected void PisAtts(Variable v, RpRow c)
        {
            IDataContainer container = Bet.AppBase.UI.ControlUtils.DataContainer(c);
            // The row ID suffix is the repeater item index, which client script posts back as
            // target.
            if (container != null)
                c.ID = string.Format("{0}-{1}", rpName, container.ItemIndex);

            c.setAtt("data-v", v.name);

            if (withFilter)
                CssUtils.AddClass(c, "f" + rpName);
        }
    }
}
