/*
 * Renders a stack of nested tags around a text value and the control's children, and is the base
 * of the spreadsheet controls in this namespace. Subclasses pass tag names innermost first, so
 * _tags[0] is written closest to the text and the last tag wraps everything. On data binding,
 * showWhen may hide the control and ManipulateMethod then runs; Render writes the tags, the text
 * and the children. Tag holds one element's name and its attributes, which subclasses fill during
 * binding.
 */
using System;
using GalviRen;
using Bet.AppBase.UI;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace Bet.AppBase.ExcelUI
{
  abstract public class ExDiv : System.Web.UI.Control
  {
    protected List<Tag> _tags { get; set; }
    public bool noContent { get; set; }
    public string text { get; set; }
    protected string _textSrc;
    public string textSrc
    {
      get { return _textSrc; }
      set
      {
        _textSrc = value;
        // A null or empty source keeps the current text; any other value replaces text with the
        // result of Texts.Get.
        if (Strings.NotNullOrEmpty(value))
          this.text = Texts.Get(value);
      }
    }
    /// <summary>
    /// Gives tag slot idx, from 0 to 9; any higher index throws. It asks ArrList.IncreaseLength to
    /// grow the list, passing null as filler, and creates a Tag in a slot that is still null.
    /// Markup can therefore set attributes on a tag the constructor did not create.
    /// </summary>
    public Tag this[int idx]
    {
      get
      {
        if (idx > 9) throw new ArgumentException();
        ArrList.IncreaseLength(this._tags, idx, null);
        if (this._tags[idx] == null)
          this._tags[idx] = new Tag();
        return this._tags[idx];
      }
    }
    public string ManipulateMethod { get; set; }
    public string showWhen { get; set; }
    public ExDiv()
    {
      this._tags = new List<Tag>();
    }
    public ExDiv(params string[] names)
      : this()
    {
      foreach (string name in names)
      {
        var tg = new Tag();
        tg.name = name;
        this._tags.Add(tg);
      }
    }
    /// <summary>
    /// Visibility is decided before the manipulation method runs. A hidden control still runs its
    /// manipulation, which may change Visible again, and Render writes nothing while Visible is
    /// false.
    /// </summary>
    override protected void OnDataBinding(EventArgs e)
    {
      base.OnDataBinding(e);
      this.OnShowWhen();
      this.MakeManipulation();
    }
    virtual protected void OnShowWhen()
    {
      if (Strings.IsNullOrEmpty(this.showWhen)) return;
      /// pouziva se Page na jakemkoliv UserControl
      var cont = ControlUtils.AspContainer(this);
      // The showWhen string is resolved against the enclosing ASP container, and the result is
      // converted to bool to set Visible.
      var x = Intro.PropertyObject(this.showWhen, cont);
      var b = Conv.ToBool(x);
      this.Visible = b;
    }
    virtual protected void MakeManipulation()
    {
      if (this.ManipulateMethod != null && this.ManipulateMethod != "")
      {
        object dataItem = null;
        // The data item comes from the nearest data container; when none is found, null is passed
        // to the method.
        IDataContainer dt = ControlUtils.DataContainer(this);
        if (dt != null)
          dataItem = dt.DataItem;

        var cont = ControlUtils.AspContainer(this);
        try
        {
          Intro.ManipulateMethod(this.ManipulateMethod, cont, dataItem, this); 
        }
        catch (IntroException ex)
        {
          // The message is rethrown with the container appended, so the failing markup location
          // can be found.
          throw new IntroException("{0} ({1})", ex.Message, ControlUtils.AspContainer(this));
        }
      }
    }
    override protected void Render(System.Web.UI.HtmlTextWriter w)
    {
      if (!Visible) return;
      // Start tags go from the last, outermost tag down to index 0; e.g. tags Data, Cell give
      // <Cell ...><Data ...>. With noContent only index 0 self-closes and the text is skipped.
      for (int i = this._tags.Count - 1; i >= 0; i--)
      {
        this._tags[i].RenderStartTag(w, noContent && i == 0);
      }
      if (!noContent) w.Write(text);
      base.Render(w);
      // End tags close innermost first. Index 0 gets no end tag when it was self-closed.
      for (int i = 0; i < this._tags.Count; i++)
      {
        this._tags[i].RenderEndTag(w, noContent && i == 0);
      }
    }
    public class Tag
    {
      /// <summary>
      /// Created on the first attribute write, so a tag with no attributes keeps it null.
      /// </summary>
      protected NameValueCollection _atts;
      public string name { get; set; }
      public void setAtt(string key, string value)
      {
        // A null or empty value removes the attribute, so optional properties can be passed
        // straight through without writing empty attributes. setAttEvenEmpty keeps an empty value
        // instead.
        if (value == null || value == "")
        {
          if (_atts != null) _atts.Remove(key);
          return;
        }
        if (_atts == null) _atts = new NameValueCollection();
        // Set replaces any earlier value for the key, so a repeated write overwrites rather than
        // accumulates.
        _atts.Set(key, value);
      }
      public void setAttEvenEmpty(string key, string value)
      {
        if (value == null) value = "";
        if (_atts == null) _atts = new NameValueCollection();
        _atts.Set(key, value);
      }
      public string getAtt(string name)
      {
        string value = null;
        if (_atts != null)
          value = _atts[name];
        return value;
      }
      public void removeAtt(string key)
      {
        if (_atts != null) _atts.Remove(key);
      }
      virtual public void RenderStartTag(System.Web.UI.HtmlTextWriter w, bool noContent)
      {
        // An empty name writes nothing, so that tag slot adds no markup.
        if (this.name == "") return;
        w.Write("<" + this.name);
        if (_atts != null)
        {
          foreach (string key in _atts.Keys)
          {
            // Values are escaped through HtmlUtils.ToHtmlAttribute; keys are written as they are.
            w.Write(" {0}=\"{1}\"", key, HtmlUtils.ToHtmlAttribute(_atts[key]));
          }
        }
        if (noContent)
          w.Write(" />");
        else
          w.Write(">");
      }
      virtual public void RenderEndTag(System.Web.UI.HtmlTextWriter w, bool noContent)
      {
        if (this.name == "") return;
        if (!noContent)
          w.Write("</{0}>", this.name);
      }
    }
  }
}
