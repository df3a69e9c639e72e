/*
 * Renders an HTML checkbox input and keeps its checked state across postbacks. On init the state
 * comes from whether the posted form has a field named after the control's ID. When the control
 * was hidden or disabled, view state restores the saved state instead. Pre-render writes the name,
 * checked and disabled attributes.
 */
using System;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI {
  [ParseChildren(true)]
  public class Check : Div {

    protected bool _value = false;

    /// <summary>
    /// A void input element: the constructor fixes the tag, the checkbox type and the no-content
    /// flag.
    /// </summary>
    public Check() {
      tag = "input";
      setAtt("type", "checkbox");
      noContent = true;
    }

    public bool Value { get { return _value; } set { _value = value; } }
    /// <summary>
    /// Browsers post a checkbox only when it is checked, so any posted value, even an empty one,
    /// means true and a missing field means false.
    /// </summary>
    public static bool ParseValue(string s) { return s != null; }
    /// <summary>
    /// Stored inverted as a "disabled" view-state flag, so a control that never had it set reads as
    /// enabled.
    /// </summary>
    public bool Enabled { get { return !ViewState["disabled"].ToBool(); } set { ViewState["disabled"] = !value; } }

    public string onfocus { get { return getAtt("onfocus"); } set { setAtt("onfocus", value); } }
    public string onblur { get { return getAtt("onblur"); } set { setAtt("onblur", value); } }
    public string onchange { get { return getAtt("onchange"); } set { setAtt("onchange", value); } }
    public string onselect { get { return getAtt("onselect"); } set { setAtt("onselect", value); } }

    protected override void OnInit(EventArgs e) {
      base.OnInit(e);
      // Runs before view state loads. On a first request the form has no such field, so Value
      // starts false.
      this.Value = ParseValue(Page.Request.Form[ID]);
    }

    protected override void LoadViewState(object savedState) {
      if (savedState != null) {
        object[] states = (object[])savedState;
        base.LoadViewState(states[0]);
        // Slot 1 is false when the control was hidden or disabled at save time. Such a box posts
        // nothing, so the saved Value replaces the false read from the form in OnInit.
        if (!states[1].ToBool()) this.Value = states[2].ToBool();
      }
    }

    protected override void OnLoad(EventArgs e) {
      base.OnLoad(e);
      ViewState["wasVisible"] = true;
    }

    protected override void OnPreRender(System.EventArgs e) {
      base.OnPreRender(e);
      // The name must equal ID, because OnInit looks up Request.Form by ID.
      setAtt("name", ID);
      if (Value) setAtt("checked", "checked");
      if (!Enabled) setAtt("disabled", "disabled");
    }

    protected override object SaveViewState() {
      // The slot order (base state, visible and enabled, Value) must match the indexes read in
      // LoadViewState.
      return new object[] {
                base.SaveViewState(), 
                this.Visible && this.Enabled, 
                this.Value
      };
    }

  }

}
