/*
 * A drop-down base control that keeps its own attribute collection and writes the select start tag
 * itself from that collection instead of using the base rendering. Each typed property reads or
 * writes a single entry in that collection. Readonly is stored in view state. Whenever it is set,
 * and again on every load, it is turned into a "readonly" CSS class plus a disabled attribute. The
 * control renders only when it is Visible and every mode in visibleMode is active in VisibleMode.
 * DataBind makes sure at least one option exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.AppBase.UI {
	public abstract class ASelect : DropDownList {
		// jQuery atributy nebo jine atributy cloveka
		private NameValueCollection _atts;

		// -- HTML atributy
		public string Class {
			get { return base.CssClass; }
			set { base.CssClass = value; }
		}

		/// <summary>Jen pro cteni
		/// </summary>
		public bool Readonly {
			get { return Conv.ToBool(ViewState["Readonly"], false); }
			// Saving to view state lets the flag survive postbacks. Applying it at once keeps the
			// class and attribute in step even when it is set after OnLoad.
			set {
				ViewState["Readonly"] = value;
				ApplyReadonly(value);
			}
		}

		public int size {
			// Falls back to 1 when the attribute is missing or not a number.
			get { return Conv.ToInt(getAtt("size"), 1); }
			set { setAtt("size", value.ToString()); }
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
		public string title {
			get { return getAtt("title"); }
			set { setAtt("title", value); }
		}

		// ------- Visible
		/// <summary>Atribut specifikuje, v jakem vizim/ __neviznem__ rezimu se ma control renderovat/nerenderovat
		/// </summary>
		public string visibleMode {
			get;
			set;
		}
		public bool IsVisible {
			// An empty or null visibleMode parses to no required modes, so only Visible decides.
			get { return this.Visible && VisibleMode.MeetMode(visibleMode); }
		}

		#region atts
		/// <summary>
		/// A null or empty value removes the key, so that attribute is never written as empty. Set
		/// replaces any earlier value, so a key never appears twice.
		/// </summary>
		public void setAtt(string key, string value) {
			if(value == null || value == "") {
				if(_atts != null) {
					_atts.Remove(key);
				}
			} else {
				if(_atts == null) {
					_atts = new NameValueCollection();
				}
				_atts.Set(key, value);
			}
		}
		/// <summary>
		/// Unlike setAtt, this keeps the key even for null or empty, writing it as an empty
		/// attribute value.
		/// </summary>
		public void setAttEvenEmpty(string key, string value) {
			if(value == null) value = "";
			if(_atts == null) _atts = new NameValueCollection();
			_atts.Set(key, value);
		}
		public string getAtt(string name) {
			string result = null;
			if(_atts != null) {
				result = _atts[name];
			}
			return (result);
		}
		public void removeAtt(string key) {
			if(_atts != null) {
				_atts.Remove(key);
			}
		}
		#endregion

		// ----------- Konstruktor
		public ASelect() {
			// Seeds the collection so the rendered tag always carries size="1" unless it is
			// changed.
			size = 1;
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// Runs after view state is restored, so a Readonly value from a postback reaches the
			// attribute collection, which is not persisted.
			ApplyReadonly(Readonly);
		}

		public override void DataBind() {
			base.DataBind();
			// A bind that yields no rows still leaves one option with empty text and value "0".
			// Select.Value then reads 0.
			if(Items.Count == 0) {
				ListItem i = new ListItem("", "0");
				Items.Add(i);
			}
		}
		protected void ApplyReadonly(bool value) {
			if(value) {
				// Turning readonly on adds the class and the disabled attribute; turning it off
				// removes both. Calling it repeatedly does not duplicate them.
				Class = CssUtils.AddClass(Class, "readonly");
				setAtt("disabled", "disabled");
			} else {
				Class = CssUtils.RemoveClass(Class, "readonly");
				removeAtt("disabled");
			}

		}

		// ------ Render
		protected override void Render(HtmlTextWriter w) {
			// When hidden, nothing at all is written, not even an empty tag.
			if(IsVisible) {
				this.RenderStartTag(w);
				this.RenderContents(w);
				this.RenderEndTag(w);
			}
		}
		protected virtual void RenderStartTag(HtmlTextWriter w) {
			// Class, name and style are copied into the collection before writing. The tag
			// therefore carries only what the collection holds, with name taken from ID and each
			// value passed through HtmlAttributeEncode.
			setAtt("class", this.CssClass);
			setAtt("name", this.ID);
			string s = Style.Value;
			if(!Strings.IsNullEmptyOrWhite(s)) {
				setAtt("style", s);
			}
			w.Write(string.Format("<select"));
			if(_atts != null) {
				foreach(string k in _atts.Keys) {
					w.Write(string.Format(" {0}=\"{1}\"", k, HttpUtility.HtmlAttributeEncode(_atts[k])));
				}
			}
			w.Write(">");
		}
		public override void RenderEndTag(HtmlTextWriter w) {
			w.Write(string.Format("</select>"));
		}
	}
}
