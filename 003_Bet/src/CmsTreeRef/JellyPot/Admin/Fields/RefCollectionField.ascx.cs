/*
 * Edits a field that references several items of another collection through a drag-style picker.
 * BindField fills the picker with every item of the source collection, indented by tree level, and
 * names it after the field. Value reads and writes the selection as a comma-separated list.
 * Validate requires a selection only when options exist.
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
    public class RefCollectionField : UserControl, IVarFormField
    {

        //srdce ************************  controls  ************************

        protected Div divItem;
        protected Span lbFieldTitle;
        protected Span lbFieldDesc;

        protected DragRefColPicker selMain;
        protected Div divErr;
        protected Span lbErr;

        public string Value
        {
            // Selections are joined with ", " and, when set, split on commas and trimmed, so "a,
            // b" and "a,b" give the same selection.
            get { return Strings.Join(", ", selMain.SelectedItems); }
            set { selMain.SelectedItems = Strings.SplitAndTrim(value, ","); }
        }


        //srdce ************************  events  ************************

        protected override void OnInit(EventArgs e)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            divErr.Visible = false;
        }

        protected override void OnPreRender(EventArgs e)
        {
        }


        //srdce ************************  bind  ************************

        public void BindField(CmsVarType vType, ReferenceCollectionType fType, Variable baseVariable)
        {
            lbFieldTitle.Text = fType.Title;
            lbFieldDesc.Text = fType.Desc;

            IVarCollection col = fType.GetRefSourceCollection(Glob.Lang, baseVariable);
            // The item format comes first from the site config entry for this type and field; only
            // when that is empty and the source is a plain Collection does the collection's own
            // format apply.
            string format = SiteConfig.Current.GetNodeValue(
                    "/Types/Type[@name=\"{0}\"]/ReferenceCollection[@name=\"{1}\"]/@itemFormat", vType.name, fType.fieldName);

            if (format == "" && col is Collection)
                format = ((Collection)col).itemFormat;

            foreach (Variable v in col)
            {
                // The indent is "--" per tree level, so a level 2 item shows as "---- " followed
                // by its formatted text.
                string desc = Strings.Repeat("--", v.treeInfo.level) + " " + VarUtils.ComboFormat(Glob.Lang, v, format);
                selMain.AddItem(VarIdUtils.CodeInt(v.id), desc);
            }
            selMain.ID = fType.fieldName;
            selMain.withOrder = fType.isCustomOrder;
            selMain.typeAndFieldName = string.Format("{0}.{1}", vType.name, fType.fieldName);
        }

        public bool Validate(CmsFieldType fType)
        {
            bool valid = true;
            // A required field with an empty source list still passes, since there is nothing to
            // pick.
            if (fType.isRequired && selMain.SelectedItems.Length == 0 && selMain.Items.Count > 0)
            {
                valid = false;
                divErr.Visible = true;
                lbErr.Text = TextUtils.GetAdminText("Validations/EmptyReferenceCol");
            }

            CssUtils.ToggleClass(divItem, "error", !valid);
            return valid;
        }
    }
}
