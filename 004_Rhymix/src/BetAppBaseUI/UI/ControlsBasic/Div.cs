/*
 * Renders a server control as an optional HTML element whose tag, id and attributes are set at run
 * time, and serves as the base for elements such as the body. Attributes live in a lazily created
 * name/value collection that the IHtmlControl properties and the event properties read and write
 * through setAtt and getAtt. Render writes the start tag, then the children, then the end tag, and
 * skips all three when IsVisible is false. During data binding an optional ManipulateMethod is run
 * against the control, its data item and its container.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;
using Text = Bet.AppBase.UI.TxtUtils;

namespace Bet.AppBase.UI {
  public class Div: System.Web.UI.Control, IHtmlControl {
    /// <summary>
    /// Stays null until the first attribute is set, and every reader checks for null.
    /// </summary>
    private NameValueCollection _atts;
    protected string _titleSrc;
    public string tag { get; set; }
    public bool writeID { get; set; }
    public bool noContent { get; set; }
    public string visibleMode { get; set; }
    public override bool Visible {
      get { return base.Visible; }
      set {
        base.Visible = value;
      }
    }
    public bool IsVisible { get { return Visible && VisibleMode.MeetMode(visibleMode); } }
    public string ManipulateMethod { get; set; }
    public void setAtt(string key, string value) {
      // A null or empty value removes the attribute, so setting Class to "" drops it instead of
      // writing an empty class.
      if (value == null || value == "") { if (_atts != null) _atts.Remove(key); }
      else {
        if (_atts == null) _atts = new NameValueCollection();
        _atts.Set(key, value);
      }
    }
    /// <summary>
    /// Unlike setAtt, this stores null and empty values as "" so the attribute is still written, as
    /// in alt="".
    /// </summary>
    public void setAttEvenEmpty(string key, string value) {
      if (value == null)
        value = "";
      if (_atts == null)
        _atts = new NameValueCollection();
      _atts.Set(key, value);
    }
    public string getAtt(string name) {
      string value = null;
      if (_atts != null) value = _atts[name];
      return value;
    }
    public void removeAtt(string key) {
      if (_atts != null) _atts.Remove(key);
    }
    // IHtmlControl
    public string Class { get { return getAtt("class"); } set { setAtt("class", value); } }
    public string CssClass { get { return getAtt("class"); } set { setAtt("class", value); } }
    public string style { get { return getAtt("style"); } set { setAtt("style", value); } }
    public string title { get { return getAtt("title"); } set { setAtt("title", value); } }
    /// <summary>
    /// Keeps the key and, when it is non-empty, sets title to the text that Texts.Get returns for
    /// it.
    /// </summary>
    public string titleSrc { get { return _titleSrc; } set { _titleSrc = value; if (value.NotNullOrEmpty()) title = Texts.Get(value); } }
    public virtual string onclick { get { return getAtt("onclick"); } set { setAtt("onclick", value); } }
    public virtual string ondblclick { get { return getAtt("ondblclick"); } set { setAtt("ondblclick", value); } }
    public string onmousedown { get { return getAtt("onmousedown"); } set { setAtt("onmousedown", value); } }
    public string onmouseup { get { return getAtt("onmouseup"); } set { setAtt("onmouseup", value); } }
    public string onmouseover { get { return getAtt("onmouseover"); } set { setAtt("onmouseover", value); } }
    public string onmousemove { get { return getAtt("onmousemove"); } set { setAtt("onmousemove", value); } }
    public string onmouseout { get { return getAtt("onmouseout"); } set { setAtt("onmouseout", value); } }
    public string onkeypress { get { return getAtt("onkeypress"); } set { setAtt("onkeypress", value); } }
    public string onkeydown { get { return getAtt("onkeydown"); } set { setAtt("onkeydown", value); } }
    public string onkeyup { get { return getAtt("onkeyup"); } set { setAtt("onkeyup", value); } }
    public string note { get; set; }

    protected string _defaultTag = "div";

    public Div() {
      tag = "";
      writeID = false;
    }

    protected override void OnDataBinding(EventArgs e) {
      base.OnDataBinding(e);
      MakeManipulation();
    }

    protected virtual void MakeManipulation() {
      if (ManipulateMethod != null && ManipulateMethod != "") {
        object item = null;
        // The data item comes from the nearest data container if there is one; otherwise null is
        // passed.
        IDataContainer datacontainer = ControlUtils.DataContainer(this);
        if (datacontainer != null) item = datacontainer.DataItem;
        Control container = ControlUtils.AspContainer(this);
        try {
          Intro.ManipulateMethod(ManipulateMethod, container, item, this);
        } catch (IntroException exc) {
          // Rethrows with the ASP container appended to the message so the failing control can be
          // located.
          throw new IntroException("{0} ({1})", exc.Message, ControlUtils.AspContainer(this));
        }
      }
    }

    protected override void Render(HtmlTextWriter w) {
      if (IsVisible) {
        string endtag = RenderStartTag(w);
        RenderContents(w);
        RenderEndTag(w, endtag);
      }
    }

    protected virtual void RenderContents(HtmlTextWriter w) {
      if (!noContent) RenderChildren(w);
    }

    protected virtual string RenderStartTag(HtmlTextWriter w) {
      bool writeTag = false;
      string endtag = null;
      // A wrapper tag is written only if a tag name is set, writeID is true or any attribute
      // exists; otherwise only the children are rendered.
      if (tag != "") writeTag = true;
      if (writeID) writeTag = true;
      if (_atts != null && _atts.Count > 0) writeTag = true;
      if (writeTag) {
        endtag = tag;
        // An unset tag falls back to _defaultTag, "div", so writeID true with a non-empty ID and
        // no tag gives <div id="...">.
        if (endtag == null || endtag == "") endtag = _defaultTag;
        w.Write("<" + endtag);
        if (ID != null && ID != "" && writeID == true)
          w.Write(" id=\"" + ID + "\"");
        if (_atts != null) {
          foreach (string s in _atts.Keys) {
            w.Write(string.Format(" {0}=\"{1}\"", s, _atts[s].ToHtmlAttribute()));
          }
        }
        // With noContent the element self-closes, and the null end tag tells RenderEndTag to write
        // nothing; RenderContents also skips the children.
        if (noContent) {
          w.Write(" />");
          endtag = null;
        } else w.Write(">");
      }
      return endtag;
    }

    protected virtual void RenderEndTag(HtmlTextWriter w, string tg) {
      if (tg == null || tg == "") return;
      w.Write("</" + tg + ">");
    }

  }
  /// <summary>
  /// As an INamingContainer, it gives its child controls IDs scoped under its own ID.
  /// </summary>
  public class DivN: Div, INamingContainer {
  }

}
