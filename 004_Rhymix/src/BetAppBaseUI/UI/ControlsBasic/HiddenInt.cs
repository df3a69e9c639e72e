/*
 * Carries an integer across requests as a hidden input named by the control's ID. OnInit reads the
 * posted field. LoadViewState, which ASP.NET runs after init on postback, replaces that value with
 * the saved view-state value only when the form has no field of that name. OnPreRender and
 * SaveViewState copy Value into ViewState for the next request.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI {
  [ParseChildren(true)]
  public class HiddenInt: System.Web.UI.Control {

    private NameValueCollection _atts;
    public int Value { get; set; }

    protected int valueVS { get { return ViewState["value"].ToInt(); } set { ViewState["value"] = value; } }

    public void setAtt(string key, string value) {
      // Only null removes an attribute here; an empty string is still written.
      if (value == null) {
        if (_atts != null) _atts.Remove(key);
      } else {
        if (_atts == null) _atts = new NameValueCollection();
        _atts.Set(key, value);
      }
    }
    public string getAtt(string name) {
      string value = null;
      if (_atts != null) value = _atts[name];
      return value;
    }
    public void removeAtt(string key) {
      if (_atts != null) _atts.Remove(key);
    }
    protected override void OnInit(EventArgs e) {
      base.OnInit(e);
      Value = Page.Request.Form[ID].ToInt();
    }
    protected override void LoadViewState(object savedState) {
      base.LoadViewState(savedState);
      if (Page.Request.Form[ID] == null)
        Value = valueVS;
    }
    protected override void OnPreRender(System.EventArgs e) {
      base.OnPreRender(e);
      valueVS = Value;
    }
    protected override object SaveViewState() {
      valueVS = Value;
      return base.SaveViewState();
    }
    protected override void Render(HtmlTextWriter w) {
      // The ID is written as name, not id, so an id attribute has to be added through setAtt.
      w.Write(string.Format(@"<input type=""hidden"" name=""{0}"" value=""{1}""", ID, Value));
      if (_atts != null) {
        foreach (string s in _atts.Keys) {
          w.Write(string.Format(@" {0}=""{1}""", s, _atts[s].ToHtmlAttribute()));
        }
      }
      w.Write(" />");
    }
  }
}
