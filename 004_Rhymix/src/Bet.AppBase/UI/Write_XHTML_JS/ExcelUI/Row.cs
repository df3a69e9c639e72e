/*
 * Renders a worksheet Row element. Its height, index and style are set from its properties after
 * binding, so showWhen and ManipulateMethod act before the attributes are written.
 */
using GalviRen;

namespace Bet.AppBase.ExcelUI
{
  public class Row : ExDiv
  {
    public double height { get; set; }
    public int index { get; set; }
    public string Class { get; set; }

    public Row()
      : base("Row")
    {
    }
    override protected void OnDataBinding(System.EventArgs e)
    {
      base.OnDataBinding(e);
      this.FormatContent();
    }
    protected void FormatContent()
    {
      string str = null;
      // Height is written with a dot as decimal separator. A height of 0 or less gives null, which
      // removes ss:Height, and a null or empty Class likewise removes the style.
      if (height > 0)
        str = height.ToString().Replace(",", ".");
      this._tags[0].setAtt("ss:Height", str);
      if (index > 0)
        this._tags[0].setAtt("ss:Index", index.ToString());
      this._tags[0].setAtt("ss:StyleID", Class);
    }
  }
}
