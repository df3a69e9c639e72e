/*
 * Base for controls that render as one HTML element wrapped around their children, with attributes
 * taken from a private dictionary. Render writes the start tag, then the contents, then the end
 * tag name that StartTag returned. The start tag comes from _tag, or from _defaultTag when _tag is
 * empty but attributes exist. View state is off by default.
 */
using System.Web.UI;
using System.Collections.Generic;
using Bet.AppBase;
using Bet.AppBase.UI;
using System.Web;
using System.Drawing.Text;


namespace Bet.JellyPot.UI
{
  public abstract class BaseControl : Control
  {
    protected bool _selfClosing;
    private Dictionary<string, string> _atts;
    /// <summary>
    /// Null or empty values remove the key, so an attribute never renders empty through this
    /// method; setAttEvenEmpty stores an empty string instead.
    /// </summary>
    protected void setAtt(string key, string value)
    {
      if (value == null || value == "")
      {
        if (_atts != null)
          _atts.Remove(key);
      }
      else
      {
        if (_atts == null)
          _atts = new Dictionary<string, string>();
        _atts[key] = value;
      }
    }
    protected void setAttEvenEmpty(string key, string value)
    {
      if (value == null)
        value = "";
      if (_atts == null)
        _atts = new Dictionary<string, string>();
      _atts[key] = value;
    }
    protected string getAtt(string name)
    {
      string value = null;
      if (_atts != null && _atts.ContainsKey(name))
        value = _atts[name];
      return value;
    }
    protected string _defaultTag = "div";
    protected string _tag = "";

    public BaseControl()
    {
      EnableViewState = false;
    }

    protected override void Render(HtmlTextWriter w)
    {
      string etag = StartTag(w);
      RenderContents(w);
      EndTag(w, etag);
    }

    protected virtual void RenderContents(HtmlTextWriter w)
    {
      if (!_selfClosing)
        RenderChildren(w);
    }

    protected string StartTag(HtmlTextWriter w)
    {
      bool wTag = false;
      // A tag is written when _tag is set or when any attribute exists; with neither, only the
      // contents render, with no wrapper.
      if (_tag != "")
        wTag = true;
      if (_atts != null && _atts.Count > 0)
        wTag = true;
      string endTag = null;

      // An invisible control writes no tag and returns null, so EndTag writes nothing either.
      if (Visible)
      {
        if (wTag)
        {
          endTag = _tag;
          if (endTag == null || endTag == "")
            endTag = _defaultTag;

          w.Write("<" + endTag);
          if (_atts != null)
          {
            foreach (string key in _atts.Keys)
            {
              // Values pass through ToHtmlAttribute; keys are written as they are.
              w.Write(string.Format(" {0}=\"{1}\"", key, GalviRen.HtmlUtils.ToHtmlAttribute(_atts[key])));
            }
          }

          if (_selfClosing)
          {
            w.Write(" />");
            // A self-closing tag needs no end tag, so null is returned and EndTag skips it.
            endTag = null;
          }
          else
          {
            w.Write(">");
          }
        }
      }

      return endTag;
    }

    protected void EndTag(HtmlTextWriter w, string tg)
    {
      if (tg == null || tg == "")
        return;
      w.Write("</" + tg + ">");
    }
  }
}
