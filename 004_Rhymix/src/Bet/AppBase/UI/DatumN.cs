/*
 * A date field whose Value is nullable: null is stored as empty text, and text is read back
 * through Conv.CzDateToNullableDate.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI {
	public class DatumN : ADatum {
		public DateTime? Value {
			get { return Conv.CzDateToNullableDate(ValueText); }
			set {
				_valueText = value == null ? "" : DateUtils.CZdate(value.Value);
			}
		}
	}
}
