/*
 * Input whose value is filled from textValue or textNode on the first load. Extra attributes
 * parsed from the attributes string are added on every load.
 */
using System;
using System.Web.UI.WebControls;
using Bet.AppBase;
using GalviRen;
using System.Web;

namespace Bet.JellyPot.UI {
public class TxInput : Bet.AppBase.UI.Input, ILangPlainContainer {

	public string textNode { get; set; }
	public string textValue { get; set; }
	public string lang { get; set; }
	public string attributes { get; set; }
	
	protected override void OnLoad(EventArgs e) {
		base.OnLoad(e);

		// Skipped on postback, so the preset text is not applied again over the submitted value.
		if(!this.Page.IsPostBack) {
			TextControlUtils.CheckTextNodeVsLanguages(this, textNode);
			string value = TextControlUtils.GetText(this, textValue, textNode);
			Value = value;
		}

		// nastaveni dalsich atributu
		var ats = AttributeUtils.ParseDataAttributes(attributes, this);
		if(ats != null) {
			foreach(var k in ats.Keys)
				setAtt(k, ats[k]);
		}

	}
}
}
