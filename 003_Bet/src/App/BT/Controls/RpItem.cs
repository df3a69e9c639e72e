/*
 * Sets Text from a bound value. Without a format it uses plain ToString; otherwise it applies the
 * composite format that FormatUtils.GetFormat returns for the format name, and an invalid format
 * raises CmsFormatException.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Bet.AppBase;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI {
public class RpItem : RpItemInternal {
	public string format { get; set; }

	protected override void FormatContent(object value) {
		if(format == null || format == "") {
			// nic - bez formatu
			this.Text = value.ToString();
			return;
		}
		try {
			this.Text = String.Format("{0:" + FormatUtils.GetFormat(format) + "}", value);
		} catch(FormatException e) {
			throw new CmsFormatException(e, "{0} is not valid format name.", format);
		}
	}
}
}
