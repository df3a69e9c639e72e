/*
 * A date field whose Value goes through Conv.CzDateToDate, mapping Glob.Current.NullDate to and
 * from empty text.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI {
	public class Datum : ADatum {
		public DateTime Value {
			get { return Conv.CzDateToDate(ValueText, Glob.Current.NullDate); }
			set {
				_valueText = value == Glob.Current.NullDate ? "" : DateUtils.CZdate(value);
			}
		}
	}
}
