/*
 * A textarea control whose Value goes through the page lifecycle. OnInit takes the posted form
 * field named by ID, keeping the current value when none was posted. LoadViewState restores the
 * saved value only when nothing was posted. OnPreRender and SaveViewState write Value back to view
 * state for the next postback. Readonly is kept in view state and turned into a class and
 * attribute in OnPreRender. Contents are written through HtmlUtils.ToHtml.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI {
	[ParseChildren(true)]
	public class TextArea : Div {
		protected string _value = "";

		public TextArea() {
			_defaultTag = "textarea";
			this.tag = "textarea";
		}

		new public string Value {
			get { return _value; }
			set { _value = value; }
		}
		protected string valueVS {
			get { return Conv.ToStringN(ViewState["value"]); }
			set { ViewState["value"] = value; }
		}

		public bool isEmpty { get { return Strings.IsNullEmptyOrWhite(_value); } }

		// ----- atts
		public string wrap {
			get { return getAtt("wrap"); }
			set { this.setAtt("wrap", value); }
		}
		public string placeholder {
			get { return getAtt("placeholder"); }
			set { this.setAtt("placeholder", value); }
		}
		public bool Readonly {
			get { return Conv.ToBool(ViewState["Readonly"]); }
			set { ViewState["Readonly"] = value; }
		}
		public int Rows {
			// Falls back to 3 rows when the attribute is missing or not a number.
			get { return Conv.ToInt(getAtt("rows"), 3); }
			set { setAtt("rows", value.ToString()); }
		}
		public int Cols {
			get { return Conv.ToInt(getAtt("cols")); }
			set { setAtt("cols", value.ToString()); }
		}
		public string onfocus {
			get { return getAtt("onfocus"); }
			set { setAtt("onfocus", value); }
		}
		public string onblur {
			get { return getAtt("onblur"); }
			set { setAtt("onblur", value); }
		}
		public string onchange {
			get { return getAtt("onchange"); }
			set { setAtt("onchange", value); }
		}
		public string onselect {
			get { return getAtt("onselect"); }
			set { setAtt("onselect", value); }
		}

		// ---------------- Page Methods
		protected override void OnInit(EventArgs e) {
            base.OnInit(e);
			// This runs before view state loads, so a posted value is in place before
			// LoadViewState decides whether to use view state.
			Value = Conv.ToStringN(base.Page.Request.Form[ID], Value);
		}

		// ------------ Viewstate
		protected override void LoadViewState(object savedState) {
			base.LoadViewState(savedState);
			// A posted field takes precedence; view state only fills in when the form did not
			// contain this ID.
			if(Page.Request.Form[ID] == null) {
				Value = valueVS;
			}
		}

		protected override void OnPreRender(EventArgs e) {
			// Re-applied on every render because the attribute collection is not kept in view
			// state; turning readonly off removes only the class.
			if (Readonly) {
				Class = CssUtils.AddClass(Class, "readonly");
				setAtt("readonly", "readonly");
			}
			else {
				Class = CssUtils.RemoveClass(Class, "readonly");
			}
			base.OnPreRender(e);
			setAtt("name", ID);
			// Stored here as well as in SaveViewState, so the value is saved even if Value changes
			// late.
			this.valueVS = Value;
		}

		protected override object SaveViewState() {
			this.valueVS = Value;
			return base.SaveViewState();
		}

		// ------ Render
		protected override void RenderContents(HtmlTextWriter w) {
			// The value passes through HtmlUtils.ToHtml and is not written raw.
			w.Write(HtmlUtils.ToHtml(Value));
		}
	}


}
