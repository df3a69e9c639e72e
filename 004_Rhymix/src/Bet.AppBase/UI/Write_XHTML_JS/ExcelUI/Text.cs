/*
 * Renders a fixed String cell from the text or textSrc properties, with Data inside Cell. Class
 * becomes the style, and colspan and colspanWhen merge columns the same way Item does. Attributes
 * are set after the base binding, so showWhen and ManipulateMethod act first.
 */
using System;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.AppBase.ExcelUI
{
  public class Text : ExDiv
  {
    public string Class { get; set; }
    public int colspan { get; set; }
    public string colspanWhen { get; set; }
    public Text()
      : base("Data", "Cell")
    {
    }
    protected override void OnDataBinding(EventArgs e)
    {
      base.OnDataBinding(e);
      this.FormatContent();
    }

    protected void FormatContent()
    {
      this._tags[0].setAtt("ss:Type", "String");
      this._tags[1].setAtt("ss:StyleID", Class);
      if (this.colspan > 1)
      {
        var span = colspan;
        if (!Strings.IsNullEmptyOrWhite(this.colspanWhen))
        {
          var cont = ControlUtils.AspContainer(this);
          foreach (var s1 in Strings.SplitAndTrim(this.colspanWhen, ","))
          {
            var b = Conv.ToBool(Intro.PropertyObject(s1, cont));
            if (!b) span--;
          }
        }
        if (span > 1)
          this._tags[1].setAtt("ss:MergeAcross", (span - 1).ToString());
      }
    }
  }
}
