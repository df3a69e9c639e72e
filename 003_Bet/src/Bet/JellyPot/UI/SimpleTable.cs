/*
 * Renders a field's value as a table. TableUtils turns the raw field text into table content. Only
 * non-empty content switches the tag to table and sets _text; otherwise _text stays unset and
 * BaseItem renders nothing.
 */
using System;

using GalviRen;
using System.Web.UI;


namespace Bet.JellyPot.UI
{
  public class SimpleTable : BaseItem, IContainerable
  {
    protected string _field;

    public string Field
    {
      get { return Conv.ToStringN(_field); }
      set { _field = value; }
    }

    protected override void SetContent()
    {
      IField field = null;
      field = ControlUtils.GetField(this, Field);

      string value = field.Value(LangControlUtils.GetLang(this));
      value = TableUtils.GenerateSimpleTableContent(value);

      if (value.Trim() != "")
      {
        _tag = "table";
        _text = value;
      }
    }
  }
}
