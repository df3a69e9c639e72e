/*
 * A checkbox control for email forms that shows its boolean state in mails as localized yes/no
 * text and passes BoolType's encoding as the stored value. It registers itself with the enclosing
 * EmailForm during init and sets its value from defaultValue on the first, non-postback load. The
 * verify, mark and process hooks do nothing, and Valide always returns true, so a checkbox never
 * blocks submission.
 */
using System;

using Bet.AppBase;
using Bet.JellyPot.Admin;
using Bet.JellyPot.CmsFieldTypes;
using GalviRen;

namespace Bet.JellyPot.UI.EmailForms {

	public class Check: AppBase.UI.Check, IEmailControl {

		#region Properties
		public string name {
			get { return this.ID; }
		}
		#endregion

		#region validace

		public String errText { get { return null; } }

		public String errTextValue { get { return null; } }
		#endregion
		#region EmailForm
		public string targetField { get; set; }
		#endregion
		#region IEmailControl
		
		public string TextValue {
			get {
				// An unchecked box yields the admin text under "Misc/no" and a checked one the
				// "Misc/yes" text, so the mail shows words in the admin language rather than
				// true/false.
				if (!this.Value)
					return TextUtils.GetAdminText("Misc/no");
				return TextUtils.GetAdminText("Misc/yes");
			}
		}
		
		public string EncodedValue {
			get {
				return BoolType.Encode(this.Value);
			}
		}
		
		bool IEmailControl.allowHtml { get { return true; } }
		#endregion

		/// <summary>Hodnota uložená při odeslání formuláře.</summary>
		public string defaultValue { get; set; }

		#region IEmailControl
		/// <summary>Procesy ověření.</summary>
		void IEmailControl.Verify(ref ErrCol errCol) { }

		/// <summary>Procesy po odeslání.</summary>
		bool IEmailControl.Valide() { return true; }
		#endregion

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			// The ID doubles as the control's name, so a checkbox without an id is rejected before
			// it can be registered with the form.
			if (this.ID == null)
				throw new CmsArgumentException("Control <f:check> musí mít určen atribut id.");
			EmailForm.RegisterEmailControl(this);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// Reset runs only on the first request; on a postback it is skipped so the box keeps
			// the user's posted choice instead of defaultValue.
			if (!this.Page.IsPostBack) this.Reset();
		}

		/// <summary>Vrátí text a hodnotám controlu hodnoty defaultValue.</summary>
		public void Reset() {
			this.Value = BoolType.Parse(this.defaultValue);
		}

		#region IEmailControl
		/// <summary>Zaznamená, že jiný control našel chybu.</summary>
		void IEmailControl.MarkAsValid(bool ok) { }

		/// <summary>Uloží odeslané hodnoty.</summary>
		void IEmailControl.ProcessData() { }
		#endregion

	}

}
