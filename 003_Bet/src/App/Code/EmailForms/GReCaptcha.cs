/*
 * An invisible Google reCAPTCHA control for email forms. On load it adds Google's api.js script
 * and registers a client library. It also gives the div a random data-callback name, whose
 * generated script function calls BetJs.Jelly.GReCaptcha.SubmitForm. Render adds the g-recaptcha
 * class, the site key and the invisible size. On submit, Valide verifies the posted token through
 * Utils.VerifyReCaptchaCode, and Verify reports missing configuration.
 */
using System;
using System.Text;

using Bet.AppBase;
using Bet.AppBase.UI;
using static Bet.JellyPot.Admin.JsJellyLib;
using GalviRen;

namespace Bet.JellyPot.UI.EmailForms {

	/// <summary>Google reCaptcha</summary>
	public class GReCaptcha: Div, IEmailControl {
		#region Properties
		public string name {
			get { return this.ID; }
		}
		
		public String errText { get; set; }

		public String errTextValue { get; set; }
		#endregion
		#region IEmailControl
		string IEmailControl.targetField { get { return null; } }
		string IEmailControl.EncodedValue { get { return null; } }
		string IEmailControl.TextValue { get { return null; } }
		bool IEmailControl.allowHtml { get { return false; } }
	
		void IEmailControl.MarkAsValid(bool ok) {}
		void IEmailControl.ProcessData() {}
		void IEmailControl.Reset() {}

		/// <summary>
		/// Each missing setting (url, siteKey, secretKey) adds its own message, so all three can be
		/// reported at once.
		/// </summary>
		void IEmailControl.Verify(ref ErrCol errCol) {
			if (GalviRen.Strings.IsNullOrEmpty(Bet.JellyPot.GReCaptcha.Utils.url))
				errCol.Add("Při použití controlu GReCaptcha musíte v rámci runtime.config definovat url pro její verifikaci.");
			if (GalviRen.Strings.IsNullOrEmpty(Bet.JellyPot.GReCaptcha.Utils.siteKey))
				errCol.Add("Při použití controlu GReCaptcha musíte v rámci runtime.config definovat siteKey.");
			if (GalviRen.Strings.IsNullOrEmpty(Bet.JellyPot.GReCaptcha.Utils.secretKey))
				errCol.Add("Při použití controlu GReCaptcha musíte v rámci runtime.config definovat secretKey.");
		}

		bool IEmailControl.Valide() {
			var form = EmailForm.GetEmailForm(this);
			// The token is read from the posted field named after the enclosing form's ID, not
			// this control's ID. A missing or empty value skips verification, and the result stays
			// false.
			string responseString = this.Page.Request.Form[form.ID];
			bool valid = false;
			if(GalviRen.Strings.NotNullOrEmpty(responseString)) {
				valid = JellyPot.GReCaptcha.Utils.VerifyReCaptchaCode(responseString);
			}
			// A default error text is set whenever none is configured, whether or not verification
			// succeeded.
			if (GalviRen.Strings.IsNullOrEmpty(errTextValue))
				errTextValue = "Chyba verifikace reCaptcha.";
			return valid;
		}
		#endregion

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			if (this.ID == null)
				throw new CmsArgumentException("Control <f:gReCaptcha> musí mít určen atribut id.");
			EmailForm.RegisterEmailControl(this);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			JsUtils.RegisteHtmlCode("<script src=\"https://www.google.com/recaptcha/api.js\" async defer></script>");
			GReCaptchaLib.Register();
			// Twelve random lowercase letters form the function name. The same string goes into
			// data-callback and into the generated function, so the two always match.
			string callBack = RndString("abcdefghijklmnopqrstuvwxyz", 12);
			this.setAtt("data-callback", callBack);
			JsUtils.RegisterJs("function " + callBack + "() { BetJs.Jelly.GReCaptcha.SubmitForm(); }");
		}
		
		/// <summary>Vygenerování callback funkce</summary>
		protected string RndString(string mask, int length) {
			Random random = new Random();
			StringBuilder builder = new StringBuilder(length);
			for (int i = 0; i < length; i++) {
				// Each step picks an index from 0 to mask.Length - 1. With the 26-letter mask and
				// length 12, the result is 12 letters drawn with repetition.
				int a = random.Next(mask.Length);
				builder.Append(mask[a]);
			}
			return builder.ToString();
		}

		protected override void Render(System.Web.UI.HtmlTextWriter w) {
			var form = EmailForm.GetEmailForm(this);

			CssUtils.AddClass(this, "g-recaptcha");
			this.setAtt("data-sitekey", JellyPot.GReCaptcha.Utils.siteKey);
			// With the invisible size there is no visible widget; the challenge result reaches the
			// page through the data-callback function set on load.
			this.setAtt("data-size", "invisible");
			base.Render(w);
		}
	}

}
