/*
 * Turns the address in the field named by Field into a mailto link, and uses the address as link
 * text when there are no child controls. An empty value leaves both the tag and the href unset.
 */
using System.Web;
using System.Web.UI;
using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;


namespace Bet.JellyPot.UI {
public class EmailLink : BaseContainerable, IContainerable {
	
	protected string _field;
	/// <summary>
	/// Jméno pole nesoucí emailovou adresu
	/// </summary>
	public string Field { get { return GalviRen.Conv.ToStringN(_field); }	set { _field = value; }	}
	
	protected override void SetContent() {
		IField f = ControlUtils.GetField(this, Field);
		string val = f.Value(LangControlUtils.GetLang(this));	
		
		if(val != "") {
			string href = "mailto:" + Strings.RemovePrefix(val, "mailto:", Case.Insenzitive).Trim();
			_tag = "a";
			setAtt("href", href);
			
			if(Controls.Count == 0) {
				var l = new LiteralControl(val);
				Controls.Add(l);
			}
		}
	}
}
}
