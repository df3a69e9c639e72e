/*
 * Gives container-aware elements a one-time binding sequence: content setup, common attributes,
 * parsed data attributes, then finishing, in that fixed order. OnPreRender starts this sequence
 * when no explicit DataBind has run, and _isBinded turns every later call into a no-op.
 */
using System;
using System.Collections.Generic;
using Bet.AppBase.UI;


namespace Bet.JellyPot.UI
{
  public abstract class BaseContainerable : BaseElem, IContainerable, IControlAttsAtts, ILangContainerable
  {
    protected bool _isBinded;

    public string container
    {
      get;
      set;
    }
    public string attributes
    {
      get;
      set;
    }

    protected override void OnPreRender(EventArgs e)
    {
      if (!_isBinded)
        DataBind();
      base.OnPreRender(e);
    }

    protected override sealed void OnDataBinding(EventArgs e)
    {
      if (_isBinded)
        return;

      SetContent();
      AttributeUtils.FillCommonAtts(this);
      // Runs after FillCommonAtts, so a parsed data attribute replaces a common attribute with the
      // same key, and an empty value removes that key.
      ParseAndFillAttributes();
      FinishContent();
      _isBinded = true;
    }

    protected void ParseAndFillAttributes()
    {
      Dictionary<string, string> dict = AttributeUtils.ParseDataAttributesWithReplace(this);
      if (dict != null)
      {
        foreach (string key in dict.Keys)
        {
          string val = dict[key];
          setAtt(key, val);
        }
      }
    }

    protected abstract void SetContent();
    protected virtual void FinishContent()
    {
    }
  }
}
