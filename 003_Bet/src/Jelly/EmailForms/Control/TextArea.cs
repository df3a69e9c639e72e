/*
 * Provides a multi-line text field for an EmailForm. The same Value serves as the email text and,
 * after encoding, as the collection value.
 */
using System;
using System.Web.UI;

using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;

using Bet.JellyPot;

namespace Bet.JellyPot.UI.EmailForms {
	public class TextArea: Bet.AppBase.UI.TextArea, IEmailControl, IContainerable, IControlAttsAtts {

		#region properties

		public string name { get { return ID; } }

		public ValidationType validateAs { get; set; }

		public string validateData { get; set; }

		public string errText { get; set; }
		public string errTextValue { get; set; }

		public string targetField { get; set; }
		/// <summary>
		/// False unless set, so submitted text containing HTML tags is rejected by the form before
		/// Valide runs.
		/// </summary>
		public bool allowHtml { get; set; }

		public string EncodedValue {
			get { return ValidationUtils.EncodedValue(validateAs, validateData, Value); }
		}
		public string TextValue { 
			get { return Value; }
		}

		public string defaultValue { get; set; }

		public string container { get; set; }

		public string attributes { get; set; }

		#endregion

		#region IEmailControl

		/// <summary>
		/// Checks only that validateAs and validateData fit together; the field value is not read.
		/// </summary>
		void IEmailControl.Verify(ref ErrCol errs) {
			ValidationUtils.VerifyValidationData(name, ref errs, validateAs, validateData);
		}

		/// <summary>
		/// The validator can rewrite the text through the ref argument, and the rewritten text
		/// becomes the field's value.
		/// </summary>
		public bool Valide() {
			string s = Value;
			bool b = ValidationUtils.IsInputValid(validateAs, validateData, ref s);
			this.Value = s;
			MarkAsValid(b);
			return b;
		}

		public void MarkAsValid(bool ok) {
			if (ok) CssClass = CssUtils.RemoveClass(CssClass, "notValid");
			else CssClass = CssUtils.AddClass(CssClass, "notValid");
		}

		#endregion

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);

			if (this.ID == null) throw new CmsArgumentException("Control <f:textarea> musí mít určen atribut id.");
			EmailForm.RegisterEmailControl(this);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			// Only the first request loads defaultValue, so posted text is not overwritten on a
			// postback.
			if (!this.Page.IsPostBack)
				Reset();

			#region nastaveni atributu

			var dict = AttributeUtils.ParseDataAttributesWithReplace(this);
			if (dict != null) {
				foreach (var key in dict.Keys)
					this.setAtt(key, dict[key]);
			}

			#endregion

		}

		#region IEmailControl

		public void Reset() {
			Value = defaultValue;
		}


		#endregion

		#region IEmailControl Members

		void IEmailControl.ProcessData() {
		}

		#endregion
	}

}
