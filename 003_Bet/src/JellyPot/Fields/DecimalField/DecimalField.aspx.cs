/*
 * Edits one decimal field. OnPreRender shows the stored value formatted to the field's precision
 * on the first request. Validate parses the posted text and stores the encoded result in _value,
 * and an optional blank field is stored as an encoded null. BindField supplies the precision.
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
	public partial class DecimalField : System.Web.UI.UserControl, IVarFormField
	{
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

		/// <summary>
		/// Set only by BindField. It stays 0 unless BindField runs before OnPreRender in the same
		/// request.
		/// </summary>
		protected int _precision;

		protected override void OnInit(EventArgs e)
		{
		}

        protected override void OnLoad(EventArgs e)
		{
			this.divErr.Visible = false;
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (!Page.IsPostBack)
			{
                // A blank stored value shows as an empty box and skips parsing.
                if (Strings.IsNullEmptyOrWhite(_value))
                {
					this.txMain.Value = "";
					return;
				}

                var d = CmsFieldTypes.DecimalType.Parse(_value);
				var s = FormatUtils.FormatDecimalForAdmin(d, _precision);
				this.txMain.Value = s;
			}
		}

		public void BindField(CmsVarType vType, CmsFieldTypes.DecimalType fType)
		{
			this.lbFieldTitle.Text = fType.Title;
			this.lbFieldDesc.Text = fType.Desc;
			this.txMain.ID = fType.fieldName;

			_precision = fType.precision;
		}


		public bool Validate(CmsFieldType fiType)
		{
            var fType = (CmsFieldTypes.DecimalType)fiType;
			bool ok = false;
			string s = this.txMain.Value;

			if (!fType.isRequired && Strings.IsNullEmptyOrWhite(s))
			{
				// An optional blank field is stored as the encoding of null, not as an empty
				// string.
				_value = CmsFieldTypes.DecimalType.Encode(null);
				ok = true;
			}
			else
			{
				// A null result from the conversion marks text that cannot be read as a number. A
				// required field with an empty box also ends up here and fails.
				decimal? d = Conv.ToDecNullable(s);
				if (d != null)
				{
					_value = CmsFieldTypes.DecimalType.Encode(d);
					ok = true;
				}
			}

			this.divErr.Visible = !ok;

			if (!ok)
			{
				this.lbErr.Text = TextUtils.GetAdminText("Validations/Decimal");
			}

			// Adds the error class when validation fails and removes it when it passes.
			CssUtils.ToggleClass(this.divItem, "error", !ok);

			return ok;
		}
	}
}
