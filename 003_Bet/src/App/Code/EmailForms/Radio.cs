using System;

using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.UI.EmailForms {
	/// <summary>Přepínač. Potomek <see cref="Div"/> aby bylo možno vnořovat items.</summary>
	public class Radio: Div, IEmailControl {

		/// <summary>Hodnota vybraného radia.</summary>
		protected string selectedValue;
		
		/// <summary>Indikátor předvoleného radia v HTML.</summary>
		protected bool _checked;

		#region Properties
		/// <summary>Jméno skupiny controlů (bez číslování).</summary>
		public string name { get; set; }
		#endregion

		#region EmailForm
		public string targetField { get; set; }
		#endregion
		#region properties
		
		/// <summary>Vrací nebo nastavuje hodnotu radia předvolené v HTML.</summary>
		public bool Checked { get; set; }

		/// <summary>Hodnota uložená při odeslání formuláře.</summary>
		public string EncodedValue {
			get {
				return selectedValue;
			}
		}

		/// <summary>Hodnota v textovém typu.</summary>
		public string TextValue {
			get{
				return selectedValue;
			}
		}
		
		/// <summary>Povolení HTML v mailech.</summary>
		bool IEmailControl.allowHtml { get { return true; } }
		#endregion

		/// <summary>Hodnota radia.</summary>
		public string Value { get; set; }
		
		/// <summary>Indikátor aktivity controlu.</summary>
		public bool Enabled {
			get { return !Conv.ToBool(ViewState["disabled"]); }
			set { ViewState["disabled"] = !value; }
		}

		#region validace

		/// <summary>Typ validace.</summary>
		public ValidationType validateAs { get { return ValidationType.None; } }
		
		/// <summary>Data pro klientský JS validátor.</summary>
		public string validateData { get { return null; } }

		public string errText { get { return null; } }

		public string errTextValue { get { return null; } }
		#endregion
		#region client events
		public string onfocus {
			get {
				return this.getAtt("onfocus");
			}
			set {
				this.setAtt("onfocus", value);
			}
		}

		public string onblur {
			get {
				return this.getAtt("onblur");
			}
			set {
				this.setAtt("onblur", value);
			}
		}
		#endregion

		/// <summary>Konstruktor.</summary>
		public Radio(): base() {
			this.tag = "input";
			this.setAtt("type", "radio");
			this.noContent = true;
		}

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			if (Strings.IsNullEmptyOrWhite(this.name))
				throw new CmsArgumentException("Control <f:radio> musí mít určen atribut name.");
			IEmailControl ctrl = EmailForm.RegisterEmailControlOnce(this);
			if (Glob.runMode == RunMode.DEBUG) {
				if (ctrl != null && this.targetField != null)
					throw new CmsException("Atribut *targetField* controlu Radio lze uvést pouze u prvního controlu ve skupině ({0}).", ControlUtils.AspContainer(this));
				if (Strings.IsNullEmptyOrWhite(Value))
					throw new CmsException("Control Radio musí mít uveden neprázdný atribut *value* ({0}).", ControlUtils.AspContainer(this));
			}
			if (Page.Request.Form[this.name] != null) {
				selectedValue = Page.Request.Form[this.name];
				this._checked = (this.Value == selectedValue);
			} else {
				_checked = Checked;
			}
		}

		#region IEmailControl
		/// <summary>Procesy ověření.</summary>
		void IEmailControl.Verify(ref ErrCol errCol) {}

		/// <summary>Procesy po odeslání.</summary>
		public bool Valide() {
			bool ok = true;
			return ok;
		}

		/// <summary>Zaznamená, že jiný control našel chybu. Předáno true, je-li Radio bez chyby.</summary>
		void IEmailControl.MarkAsValid(bool ok) { }
		#endregion

		/// <summary>Proces prováděný před vykreslením stránky.</summary>
		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
				this.setAtt("name", name);
				this.setAtt("value", this.Value);
				this.setAtt("checked", this._checked ? "checked" : null);
				if (!this.Enabled)
					this.setAtt("disabled", "disabled");

		}

		/// <summary>Resetuje hodnoty controlu.</summary>
		public void Reset() {
			this._checked = this.Checked;
		}

		/// <summary>Uloží odeslané hodnoty.</summary>
		void IEmailControl.ProcessData() { }

	}
}
