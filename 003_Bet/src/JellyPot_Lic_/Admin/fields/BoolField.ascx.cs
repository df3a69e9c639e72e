/*
 * Form field showing a boolean field type as a checkbox with the type's title and description. The
 * checkbox takes the field name as its ID, and Value converts between the checkbox state and the
 * encoded string through BoolType.
 */
using System;
using System.Web;
using System.Web.UI;
using Bet.AppBase.UI;
using Bet.JellyPot.CmsFieldTypes;
using GalviRen;

namespace Bet.JellyPot.Admin
{
    public partial class BoolField : UserControl, IVarFormField
    {

        protected override void OnInit(EventArgs e)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            // The error block is hidden on every load, and Validate below never reports an error.
            divErr.Visible = false;
        }

        protected override void OnPreRender(EventArgs e)
        {
        }

        public void BindField(CmsVarType vType, BoolType fType)
        {
            lbFieldTitle.Text = fType.Title;
            lbFieldDesc.Text = fType.Desc;

            // Run this before reading Value on postback, because the posted state is matched to
            // the checkbox by this ID.
            chMain.ID = fType.fieldName;
        }

        public string Value
        {
            get { return BoolType.Encode(chMain.Value); }
            set { chMain.Value = BoolType.Parse(value); }
        }

        public bool Validate(CmsFieldType fType)
        {
            return true;
        }
    }
}
