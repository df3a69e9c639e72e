/*
 * A text input for a decimal that holds either a typed value (_value) or raw text (_valueText);
 * setting one clears or overrides the other. Reading ValueText without a typed value falls back to
 * the posted form field named by ID, then view state, then "". The result is cached. SaveViewState
 * stores ValueText. OnPreRender checks precision and registers the script library. Render rebuilds
 * the Div as an input with data attributes and classes.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI {
	public class Cena : Div {
		public enum NullableMode { False, True, withZero };
		protected decimal? _value = null;
		protected string _valueText = null;
		protected string _defaultClass = "txCena";


		/// <summary>V pripade, ze ValueText neni validni cislo nebo prazdny => 0
		/// </summary>
		public new decimal Value {
			get {
				if(_value.HasValue) {
					return _value.Value;
				} else {
					return Conv.ToDec(ValueText);
				}
			}
			set { _value = value; }
		}
		public string ValueText {
			get {
				if(_value.HasValue) {
					// With nullable True, a typed zero shows as an empty field. Otherwise the
					// value is formatted using precision.
					return _value.Value == 0 && nullable == NullableMode.True ? "" : FormatUtils.Cena(_value.Value, precision);
				} else {
					// The first non-null source wins and is kept, so later reads do not touch the
					// request again.
					_valueText = _valueText ?? Conv.ToString(Page.Request.Form[this.ID]) ?? Conv.ToString(ViewState["value"]) ?? "";
					return (_valueText);
				}
			}
			// Setting text drops any typed value, so ValueText and Value then both come from this
			// text.
			set { _valueText = value; _value = null; }
		}

		public bool isValid {
			get {
				// Validity is judged on the text, so a typed value always yields its formatted
				// text.
				return Conv.IsDec(ValueText);
			}
		}

		public bool isEmpty { get { return Strings.IsNullEmptyOrWhite(ValueText); } }

		public int precision { get; set; }

		public NullableMode nullable { get; set; }

		// ----- Atributy spolecne s HTML
		public string autocomplete {
			get { return getAtt("autocomplete"); }
			set { this.setAtt("autocomplete", value); }
		}
		public bool Readonly { get; set; }
		public string onblur {
			get { return getAtt("onblur"); }
			set { this.setAtt("onblur", value); }
		}
		public string onfocus {
			get { return getAtt("onfocus"); }
			set { this.setAtt("onfocus", value); }
		}
		/// <summary>Udalost pri zmacknuti Enter.
		/// </summary>
		public string onEnter { get; set; }
		/// <summary>Je formular vykreslen pres AJAX?
		/// </summary>
		public bool IsAjax { get; set; }

		public Cena() {
			this.precision = 2;
		}

		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			// Accepts 0 to 5 inclusive. Any other value fails before rendering.
			if(precision < 0 || precision > 5) throw new Exception("Presnost controlu Cena musi byt cele cislo mezi 0 a 5 (vcetne)");
			if(!IsAjax && !PageUtils.omitControlJsLibs) JsUtils.RegisterJsLib(JsLibs.Controls.DatumDobaCasCena);
		}

		protected override object SaveViewState() {
			// Saving the text form lets a postback without a form field restore it through
			// ValueText.
			this.ViewState["value"] = this.ValueText;
			return base.SaveViewState();
		}
		
		// ------ Render
		protected override void Render(HtmlTextWriter w) {
			// onEnter is turned into an onkeydown handler, so having both set is rejected.
			if(!Strings.IsNullOrEmpty(this.onkeydown) && !Strings.IsNullOrEmpty(this.onEnter)) {
				throw new Exception("Lze nastavit jen jednu z udalosti onKeyDown nebo onEnter.");
			}
			if(!Strings.IsNullOrEmpty(this.onEnter)) {
				this.onkeydown = "BetJs.Utils.OnEnter(this, event, function(){" + this.onEnter + "});";
			}

			this.tag = "input";
			this.noContent = true;
			this.setAtt("type", "text");
			this.setAtt("name", ID);
			this.setAtt("value", ValueText);
			// 2 is the constructor's default, so the attribute is written only for other
			// precisions.
			if(precision != 2) {
				this.setAtt("data-precision", precision.ToString());
			}
			if(this.nullable != NullableMode.False) {
				if(this.nullable == NullableMode.True) {
					this.setAtt("data-nullable", "true");
				} else if(this.nullable == NullableMode.withZero) {
					this.setAtt("data-nullable", "withZero");
				} else {
					throw new WrongImplementationException("Ex 232");
				}
			}
			// The existing class is kept; readonly is added or removed, and then the default and
			// jCena classes are added.
			CssAttribute css = new CssAttribute(this.Class);
			if(this.Readonly) {
				css.Add("readonly");
				this.setAtt("readonly", "readonly");
			} else {
				css.Remove("readonly");
			}
			if(_defaultClass != null) css.Add(_defaultClass);
			css.Add("jCena");
			this.Class = css.ToString();

			base.Render(w);
		}
	}
}
