/*
 * Writes a contentless spreadsheet XML Column tag, setting its width, index and style attributes
 * each time data binding runs.
 */
using GalviRen;

namespace Bet.AppBase.ExcelUI
{
  public class Column : ExDiv
  {
    public double width { get; set; }
    public int index { get; set; }
    public string Class { get; set; }

    public Column()
      : base("Column")
    {
      noContent = true;
    }
    override protected void OnDataBinding(System.EventArgs e)
    {
      base.OnDataBinding(e);
      this.FormatContent();
    }
    protected void FormatContent()
    {
      string str = null;
      if (width > 0)
        str = width.ToString().Replace(",", ".");
      this._tags[0].setAtt("ss:Width", str);
      // An index of 0 or below leaves ss:Index unset.
      if (index > 0)
        this._tags[0].setAtt("ss:Index", index.ToString());
      this._tags[0].setAtt("ss:StyleID", Class);
    }
  }
}
