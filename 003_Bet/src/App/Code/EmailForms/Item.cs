using System;

using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.UI.EmailForms {

	/// <summary>Text zobrazený na stránce.</summary>
	public class Item: System.Web.UI.Control, IEmailControl, IContainerable {

		/// <summary>Hodnota controlu.</summary>
		protected string _text;
		protected string _field;
		protected string _targetField;

		/// <summary>Indikuje, zda je control nabindován.</summary>
		protected bool _isBinded;
		/// <summary>Hodnota controlu.</summary>
		public virtual string Text {
			get { return _text; }
			set {
				this._isBinded = true;
				_text = value;
			}
		}

		/// <summary>Jméno sloupce v kolekci se kterým je control bindován.</summary>
		public string Field {
			get { return Conv.ToStringN(_field); }
			set { _field = value; }
		}

		public String container { get; set; }

		/// <summary>Formátovací řetězec.</summary>
		public string Format { get; set; }

		#region EmailForm
		public string name {
			get { return this.ID;}
		}
		#endregion
		
		#region IEmailControl
		/// <summary>Hodnota v textovém typu.</summary>
		public string TextValue {
			get{
				if (!this._isBinded)
					this.SetValue();
				return _text;
			}
		}

		/// <summary>Hodnota kodovaná ve tvaru definovaném atributem kolekce.</summary>
		public string EncodedValue {
			get {
				return ValidationUtils.EncodedValue(ValidationType.None, null, this.TextValue);
			}
		}

		/// <summary>Povolení HTML v mailech.</summary>
		bool IEmailControl.allowHtml { get { return true; } }
		#endregion

		#region validace

		public string errText { get { return null; } }

		public string errTextValue { get { return null; } }
		#endregion

		/// <summary>Data columnname ukladaná k ověření a k mailu.</summary>
		public string targetField { get {return _targetField;} set {_targetField = value; } }

		#region IEmailControl
		/// <summary>Procesy ověření</summary>
		void IEmailControl.Verify(ref ErrCol errCol) {}

		/// <summary>Procesy po odeslání</summary>
		bool IEmailControl.Valide() { return true; }
		#endregion

		/// <summary>Nastaví hodnotu control k hodnotě odpovídajícího sloupce kolekce.</summary>
		protected void SetValue() {
			IField field = null;
			field = ControlUtils.GetField(this, this.Field);
			try {
				_text = field.FormatedValue(LangControlUtils.GetLangForControl(this), Format);
			} catch (CmsFormatException ex) {
				throw new CmsFormatException(ex, "{0} (EmailForms.Item in {1})", ex.Message, ControlUtils.AspContainer(this));
			}
		}

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			if (this.ID == null)
				throw new CmsArgumentException("Control <f:item> musí mít určen atribut id.");
			EmailForm.RegisterEmailControl(this);
		}
		
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if (!this._isBinded) this.SetValue();
		}

		public void Reset() {}
		
		#region IEmailControl
		/// <summary>Zaznamená, že jiný control našel chybu.</summary>
		void IEmailControl.MarkAsValid(bool ok) {}
		#endregion

		/// <summary>Vykreslí control.</summary>
		protected override void Render(System.Web.UI.HtmlTextWriter w) {}

		/// <summary>Uloží odeslané hodnoty.</summary>
		void IEmailControl.ProcessData() { }

	}

}
