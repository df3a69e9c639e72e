/*
 * Admin controls that, just before rendering, swap their text for the admin text found under the
 * textNode key by TextUtils.GetAdminText. AdminSpan, AdminButton and AdminJsButton set Text and
 * then let their base class render. Text writes a raw string that can also be passed through a
 * compose method.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;


using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin {
public class AdminSpan : Span {

	public string	textNode	{ get; set; }

	public string href {
		get { return getAtt("href"); }
		set { setAtt("href", value); }
	}

	protected  override void Render(HtmlTextWriter w) {
		if(textNode!=null) Text=TextUtils.GetAdminText(textNode);

		base.Render(w);
	}
}


public class AdminButton : Button {

	public string	onclick		{ get; set; }

	public string	textNode	{ get; set; }

	protected  override void OnPreRender(EventArgs e) {
		// The return prefix lets the script's result decide the click, so a false value cancels
		// the button's form submit.
		if(onclick!=null) Attributes["onclick"]=string.Format("return {0}", onclick);
	}

	protected  override void Render(HtmlTextWriter w) {
		if(textNode!=null) Text=TextUtils.GetAdminText(textNode);

		base.Render(w);
	}
}

public class AdminJsButton : JsButton {

	public string	textNode	{ get; set; }

	protected  override void Render(HtmlTextWriter w) {
		if(textNode!=null) Text=TextUtils.GetAdminText(textNode);

		base.Render(w);
	}
}

public class Text : Control {

	public string	textValue	{ get; set; }

	public string	textNode	{ get; set; }

	public string	ComposeMethod { get; set; }	


	protected  override void Render(HtmlTextWriter w) {
		string text=textValue;
		if(textNode!=null) text=TextUtils.GetAdminText(textNode);

		// The fixed or looked-up text goes to Intro.MethodText along with this control's ASP
		// container, and a null result writes nothing.
		if(ComposeMethod!=null && ComposeMethod!="")
			text=Intro.MethodText(ComposeMethod, ControlUtils.AspContainer(this), text);


		if(text!=null) w.Write(text);

	}


}


}
