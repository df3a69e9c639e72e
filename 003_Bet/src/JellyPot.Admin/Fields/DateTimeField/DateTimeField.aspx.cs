/*
 * Edits one date-and-time field as two boxes, a date box and a time box. OnPreRender splits the
 * stored value into the two boxes on the first request. Validate parses both boxes, adds the time
 * to the date, and stores the encoded result in _value, which Value returns.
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
	public partial class DateTimeField : System.Web.UI.UserControl, IVarFormField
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
				// This runs only on the first render, so posted text survives a postback. A
				// missing value gives MinValue, and both boxes are then cleared.
				var d = CmsFieldTypes.DateTimeType.Parse(_value);

				if (d != DateTime.MinValue)
				{
					this.txDatum.Value = DateUtils.CZdate(d);
					this.txCas.Value = DateUtils.CZTimeHM(d);
				}
                else
                {
					this.txDatum.Value = "";
					this.txCas.Value = "";
				}
			}
		}

		public void BindField(CmsVarType vType, CmsFieldTypes.DateTimeType fType)
		{
			this.lbFieldTitle.Text = fType.Title;
			this.lbFieldDesc.Text = fType.Desc;
			// The two suffixes keep the date and time inputs distinct under the same field name.
			this.txDatum.ID = fType.fieldName + "datum";
			this.txCas.ID = fType.fieldName + "cas";
			this.divErr.Visible = false;
		}


		public bool Validate(CmsFieldType fiType)
		{
            var fType = (CmsFieldTypes.DateTimeType)fiType;
			bool ok = false;

			// Only the date box decides whether the field counts as empty. When the field is
			// optional and the date is blank, any text in the time box is ignored.
			if (!fType.isRequired && Strings.IsNullEmptyOrWhite(this.txDatum.Value))
			{
				_value = "";
				ok = true;
			}
			else
			{
				DateTime d = Conv.CzDateToDate(this.txDatum.Value.Trim(), DateTime.MinValue);
				TimeSpan t = Conv.CzCasToTime24(this.txCas.Value.Trim(), TimeSpan.MinValue);

				// Both parts must parse, each checked against its own MinValue marker. For
				// example, a date of day D and a time of 14:30 store D + 14:30.
				if (d != DateTime.MinValue && t != TimeSpan.MinValue)
				{
					_value = CmsFieldTypes.DateTimeType.Encode(d + t);
					ok = true;
				}
			}

			this.divErr.Visible = !ok;

			if (!ok)
			{
				this.lbErr.Text = TextUtils.GetAdminText("Validations/DateTime");
			}

			CssUtils.ToggleClass(this.divItem, "error", !ok);

			return ok;
		}
	}
}
