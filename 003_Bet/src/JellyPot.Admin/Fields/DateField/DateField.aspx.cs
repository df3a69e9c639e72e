/*
 * Edits one date field in an admin form. On the first request, OnPreRender fills the text box from
 * the stored string in _value. On postback, Validate parses the posted text and stores the encoded
 * date back into _value, which the form then reads through Value.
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
	public partial class DateField : System.Web.UI.UserControl, IVarFormField
	{
		/// <summary>
		/// Holds the stored encoding, not the box text. Validate changes it only when the input is
		/// accepted or is an allowed empty value.
		/// </summary>
		protected string _value;
		public string Value
		{
			get
			{
				if (_value == null) return "";
				return _value;
			}
			set
			{
				_value = value;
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
			// On a postback the box keeps the posted text. If the stored value is missing or
			// cannot be parsed, Parse gives DateTime.MinValue and the box is left empty.
			if (!Page.IsPostBack)
			{
				var d = CmsFieldTypes.DateTimeType.Parse(_value);

				if (d != DateTime.MinValue)
				{
					this.txMain.Value = DateUtils.CZdate(d);
				}
                else
                {
					this.txMain.Value = "";
				}
			}
		}

		public void BindField(CmsVarType vType, CmsFieldTypes.DateType fType)
		{
			this.lbFieldTitle.Text = fType.Title;
			this.lbFieldDesc.Text = fType.Desc;
			// The text box takes the field name as its ID, so the posted value comes back under
			// that name.
			this.txMain.ID = fType.fieldName;
			this.divErr.Visible = false;
		}


		public bool Validate(CmsFieldType fiType)
		{
            var fType = (CmsFieldTypes.DateType)fiType;
			bool ok = false;

			if (!fType.isRequired && Strings.IsNullEmptyOrWhite(this.txMain.Value))
			{
				_value = "";
				ok = true;
			}
			else
			{
				// DateTime.MinValue is the failure marker. A required field with an empty box
				// reaches this branch, fails to parse, and shows the error.
				var d = Conv.CzDateToDate(this.txMain.Value.Trim(), DateTime.MinValue);
				if (d != DateTime.MinValue)
				{
					_value = CmsFieldTypes.DateType.Encode(d);
					ok = true;
				}
			}

			this.divErr.Visible = !ok;

			if (!ok)
			{
				this.lbErr.Text = TextUtils.GetAdminText("Validations/Date");
			}

			CssUtils.ToggleClass(this.divItem, "error", !ok);

			return ok;
		}
	}
}
