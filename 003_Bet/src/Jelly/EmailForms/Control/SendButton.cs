/*
 * Renders the submit input for an EmailForm. Its name is the form's ID, so pressing it posts the
 * key the form checks for before sending.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Bet.AppBase.UI;
using GalviRen;
using Bet.WebUtils;
using Bet.JellyPot;

namespace Bet.JellyPot.UI.EmailForms {
	[ParseChildren(true)]
	public class SendButton : BaseElem, IContainerable, IControlAttsAtts {

		#region inicializace

		public SendButton() {
			_selfClosing = true;
			_tag = "input";
			setAtt("type", "submit");
		}

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			string s = EmailForm.RegisterEmailSendControl(this);
			setAtt("name", s);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			TextControlUtils.CheckTextNodeVsLanguages(this, textNode);

			// Data attributes parsed from markup are set on the input and can override attributes
			// set earlier.
			var dict = AttributeUtils.ParseDataAttributesWithReplace(this);
			if (dict != null) {
				foreach (var key in dict.Keys)
					setAtt(key, dict[key]);
			}
		}

		#endregion

		#region properties

		public string textValue { get; set; }

		public string textNode { get; set; }

		public string attributes { get; set; }

		public string container { get; set; }

		#endregion

		#region rendering

		protected override void Render(System.Web.UI.HtmlTextWriter w) {
			var ifGReCaptcha = false;
			var f = EmailForm.GetEmailForm(this);
			foreach (var cc in f.EmailControls) {
				if (cc is GReCaptcha) ifGReCaptcha = true;
			}
			// When the form contains a GReCaptcha control, the input becomes a plain button that
			// calls a script with the form ID instead of submitting directly.
			if (ifGReCaptcha) {
				setAtt("type", "button");
				setAtt("onclick", "BetJs.Jelly.GReCaptcha.Chalenge('"+f.ID+"');");
			}

			// The caption comes from textValue or textNode, and an empty value is rendered when
			// neither yields text.
			string text = TextControlUtils.GetText(this, textValue, textNode);

			if (text==null) text = "";
			setAtt("value", text);
						
			base.Render(w);
		}

		#endregion

		public bool ContainsHtmlTags() {
			return true;
		}

	}

}
