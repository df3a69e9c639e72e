/*
 * Edits one integer field whose Value reads and writes the text box directly. Validate therefore
 * rewrites the box with the encoded number, or with an empty string when an optional field is left
 * blank.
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
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin
{
	public partial class IntField : System.Web.UI.UserControl, IVarFormField
	{
		/// <summary>
		/// There is no separate stored value. Whatever the form sets here is what the box shows and
		/// posts back.
		/// </summary>
		public string Value
		{
			get
			{
				return this.txMain.Value;
			}
			set
			{
				this.txMain.Value = value;
			}
		}


		protected override void OnInit(EventArgs e)
		{
		}

        protected override void OnLoad(EventArgs e)
		{
			this.divErr.Visible = false;
		}

		protected override void OnPreRender(EventArgs e)
		{
		}

		public void BindField(CmsVarType vType, CmsFieldTypes.IntType fType)
		{
			this.lbFieldTitle.Text = fType.Title;
			this.lbFieldDesc.Text = fType.Desc;
			// The box is named after the field, so it posts back under that name.
			this.txMain.ID = fType.fieldName;
		}


		public bool Validate(CmsFieldType fiType)
		{
            var fType = (CmsFieldTypes.IntType)fiType;
			bool ok = false;

			// A blank optional field is normalised to an empty string and accepted.
			if (!fType.isRequired && Strings.IsNullEmptyOrWhite(this.Value))
			{
				this.Value = "";
				ok = true;
			}
            else
            {
				// Int32.MinValue is used as the parse-failure marker. Any text that does not
				// convert leads to the error message.
				int a = Conv.ToInt(Value, Int32.MinValue);
                if (a != Int32.MinValue)
                {
				    Value = CmsFieldTypes.IntType.Encode(a);
					ok = true;
				}
			}

			this.divErr.Visible = !ok;

			if (!ok)
			{
				this.lbErr.Text = TextUtils.GetAdminText("Validations/Int");
			}

			// Adds the error class when validation fails and removes it when it passes.
			CssUtils.ToggleClass(this.divItem, "error", !ok);

			return ok;
		}
	}
}
