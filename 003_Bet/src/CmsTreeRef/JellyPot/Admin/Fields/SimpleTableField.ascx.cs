/*
 * Edits a simple table field as plain text in a text area whose height comes from per-type
 * settings. Validate gathers the required check and the table syntax check into one error list and
 * shows all messages together.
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
    public class SimpleTableField : UserControl, IVarFormField
    {

        //srdce ************************  controls  ************************

        protected Div divItem;
        protected Span lbFieldTitle;
        protected Span lbFieldDesc;
        protected TextArea txMain;
        protected Div divErr;
        protected Span lbErr;


        public string Value
        {
            get { return txMain.Value; }
            set { txMain.Value = value; }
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

        public void BindField(CmsVarType vType, SimpleTableType fType)
        {

            lbFieldTitle.Text = fType.Title;
            lbFieldDesc.Text = fType.Desc;
            // The returned value is used directly as a height in pixels.
            int lineCount = InputHeights.GetHeight(vType.name, fType.fieldName);
            txMain.style = string.Format("height: {0}px", lineCount);
            txMain.ID = fType.fieldName;
        }

        public bool Validate(CmsFieldType fType)
        {
            ErrCol errs = new ErrCol();

            // Whitespace-only text counts as empty.
            if (fType.isRequired && Value.Trim() == "")
                errs.Add(TextUtils.GetAdminText("Validations/Empty"));

            // The table check runs even when the required check already failed, so both messages
            // can appear, joined by line breaks.
            errs.Add(TableUtils.VerifySimpleTable(Value));

            if (errs.isErrs)
            {
                divErr.Visible = true;
                lbErr.Text = Strings.Join("<br />", errs.errMsgs);
            }

            CssUtils.ToggleClass(divItem, "error", errs.isErrs);
            return errs.isNoErrs;
        }
    }
}
