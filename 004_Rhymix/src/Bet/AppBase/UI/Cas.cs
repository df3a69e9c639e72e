using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI {
	// 21.1.2013: postunul jsem se na puvodni input type="text", protoze XBrowser pro text neradi pouzival autocomplete

	public class Cas : Div {
		public enum NullableMode { False, True, withZero };

		protected string _valueText; // a) TimeSpan pokud se nastavi timespan; 
									 // b) text v nezvalidovane forme: pokud se nastavi text; nebo pri Viewstate postback; nebo pri natahovani z POSTu
		protected string _defaultClass = "txCas";

		public TimeSpan Value {
			get {
				return Conv.CzCasToTime(_valueText);
			}
			set {
				// Whole days are dropped, e.g. 1 day 02:30 becomes 02:30. Exactly 24:00 also
				// becomes 00:00 unless allow24Value keeps it.
				TimeSpan result = value.Add(TimeSpan.FromDays(-1 * value.Days));
				if(allow24Value && value.TotalMinutes == 24 * 60) result = value;
				_valueText = FormatUtils.Doba((int)result.TotalMinutes);
			}
		}
		public string ValueText {
			get {
				return (_valueText);
			}
			set {
				_valueText = value;
			}
		}
		protected string valueVS {
			get { return Conv.ToString(ViewState["value"]); }
			set { ViewState["value"] = value; }
		}

		/// <summary>Validni pouze pokud: nedoslo ke zmene kontroly na text nebo v kontrolu nebyl zapsany nekorektni obsah
		/// </summary>
		public bool isValid {
			get {
				// Unparseable text yields MinValue, which fails the lower bound and so reports
				// invalid.
				TimeSpan t = Conv.CzCasToTime(_valueText, TimeSpan.MinValue);
				if(allow24Value) {
					return t >= TimeSpan.FromDays(0) && t <= TimeSpan.FromDays(1);
				} else {
					return t >= TimeSpan.FromDays(0) && t < TimeSpan.FromDays(1);
				}
			}
		}
		public bool isEmpty { get { return Strings.IsNullEmptyOrWhite(_valueText); } }

		public NullableMode nullable { get; set; }

		// ----- Atributy spolecne s HTML
		public string autocomplete {
			get { return getAtt("autocomplete"); }
			set { this.setAtt("autocomplete", value); }
		}
		public bool allow24Value { get; set; }
		public bool Readonly { get; set; }
		public string onblur {
			get { return getAtt("onblur"); }
			set { this.setAtt("onblur", value); }
		}
		protected string onfocus {
			get { return getAtt("onfocus"); }
			set { setAtt("onfocus", value); }
		}

		/// <summary>Udalost pri zmacknuti Enter.
		/// </summary>
		public string onEnter { get; set; }

		/// <summary>Je formular vykreslen pres AJAX?
		/// </summary>
		public bool IsAjax { get; set; }

		// ---------------- Page Methods
		protected override void OnInit(EventArgs e) {
			// _valueText se musi nastavit pred LoadViewState
			// Proto nemuze byt v Page_Load

			base.OnInit(e);
			_valueText = Conv.ToString(Page.Request.Form[this.ID]);
		}

		// ------------ Viewstate
		protected override void LoadViewState(object savedState) {
			base.LoadViewState(savedState);
			// The posted value read in OnInit wins; ViewState is used only when the field was
			// absent from the post.
			if(_valueText == null) {
				_valueText = valueVS;
			}
		}

		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			if(!IsAjax && !PageUtils.omitControlJsLibs) JsUtils.RegisterJsLib(JsLibs.Controls.DatumDobaCasCena);
			// Copied here and again in SaveViewState, so changes made after PreRender are
			// persisted too.
			this.valueVS = this._valueText;
		}
		protected override object SaveViewState() {
			this.valueVS = this._valueText;
			return base.SaveViewState();
		}

		public void EnsureValue() {
			this._valueText = Page.Request.Form[this.ID];
			// Same precedence as OnInit plus LoadViewState: posted form value first, then
			// ViewState.
			if(_valueText == null) _valueText = valueVS;
		}

		// ------ Render
		protected override void Render(HtmlTextWriter w) {
			// onEnter is implemented through onkeydown, so the two cannot both be set.
			if(!Strings.IsNullOrEmpty(this.onkeydown) && !Strings.IsNullOrEmpty(this.onEnter)) {
				throw new Exception("Lze nastavit jen jednu z udalosti onKeyDown nebo onEnter.");
			}
			if (!Strings.IsNullOrEmpty(this.onEnter)) {
				this.onkeydown = "BetJs.Utils.OnEnter(this, event, function(){" + this.onEnter + "});";
			}

			this.tag = "input";
			this.noContent = true;
			this.setAtt("name", ID);
			this.setAtt("value", string.Format("{0}", _valueText));
			this.writeID = false;
			if(nullable != NullableMode.False) {
				if(nullable == NullableMode.True) {
					this.setAtt("data-nullable", "true");
				} else if(nullable == NullableMode.withZero) {
					this.setAtt("data-nullable", "withZero");
				} else {
					// Reached only by a NullableMode value outside the declared members.
					throw new WrongImplementationException("Ex 232");
				}
			}
			if(allow24Value) {
				this.setAtt("data-allow24", "true");
			}

			// When not readonly the class is removed, so a control switched back does not keep a
			// stale readonly class.
			CssAttribute css = new CssAttribute(this.Class);
			if(Readonly) {
				css.Add("readonly");
				this.setAtt("readonly", "readonly");
			} else {
				css.Remove("readonly");
			}
			if(_defaultClass != null) css.Add(_defaultClass);
			css.Add("jCas");
			this.Class = css.ToString();

			base.Render(w);
		}
	}
}
