using System;

using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.UI.EmailForms {

	public class Hidden: AppBase.UI.Hidden, IEmailControl {

		public string name {
			get { return this.ID; }
		}

		public String errText { get { return null; } }

		public String errTextValue { get { return null; } }

		public string targetField { get; set; }

		public string EncodedValue {
			get {
				return ValidationUtils.EncodedValue(ValidationType.None, null, this.Value);
			}
		}

		/// <summary>Hodnota v textovém typu.</summary>
		public string TextValue {
			get{
				return this.Value;
			}
		}

		/// <summary>Povolení HTML v mailech.</summary>
		public bool allowHtml { get; set; }

		/// <summary>Hodnota uložená při odeslání formuláře.</summary>
		public string defaultValue { get; set; }

		#region IEmailControl
		/// <summary>Procesy ověření.</summary>
		void IEmailControl.Verify(ref ErrCol errCol) {}

		/// <summary>Procesy po odeslání.</summary>
		bool IEmailControl.Valide() { return true; }
		#endregion

		/// <summary>Proces přiřazen události ControlInit.</summary>
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			if (this.ID == null)
				throw new CmsArgumentException("Control <f:hidden> musí mít určen atribut id.");
			EmailForm.RegisterEmailControl(this);
		}

		/// <summary>Proces prováděný po načtení stránky.</summary>
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if (!this.Page.IsPostBack) this.Reset();
		}

		/// <summary>Vrátí hodnoty atributů controlu na defaultní hodnoty.</summary>
		public void Reset() {
			this.Value = this.defaultValue;
		}

		#region IEmailControl
		/// <summary>Zaznamená, že jiný control našel chybu.</summary>
		void IEmailControl.MarkAsValid(bool ok) { }

		/// <summary>Uloží odeslané hodnoty.</summary>
		void IEmailControl.ProcessData() { }
		#endregion
	}

}
