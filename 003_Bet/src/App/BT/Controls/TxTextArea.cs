/*
 * Adds to the inherited text area extra attributes that are parsed from the attributes string
 * during load and set one by one.
 */
using System;
using System.Web.UI.WebControls;
using Bet.AppBase;
using GalviRen;
using System.Web;

namespace Bet.JellyPot.UI {
public class TxTextArea : Bet.AppBase.UI.TextArea {
	public string attributes { get; set; }
	
	protected override void OnLoad(EventArgs e) {
		base.OnLoad(e);

		// nastaveni dalsich atributu
		var ats = AttributeUtils.ParseDataAttributes(attributes, this);
		// A null parse result means no extra attributes are set.
		if(ats != null) {
			foreach(var k in ats.Keys)
				setAtt(k, ats[k]);
		}

	}
}
}
