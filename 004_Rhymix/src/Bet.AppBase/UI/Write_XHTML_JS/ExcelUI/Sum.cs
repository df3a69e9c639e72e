/*
 * An Item that also writes an Excel SUM formula over the rows above it. The row count comes from
 * SetCount or, if that was not called, from the data item's Count when it is an ICol. offset moves
 * the range further up; e.g. count 5, offset 0 gives =SUM(R[-5]C:R[-1]C), and offset 1 gives
 * R[-6]C:R[-2]C.
 */
using System;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.AppBase.ExcelUI
{
  public class Sum : Item
  {
    public int offset { get; set; }
    protected bool pocetWasSet;
    protected int pocetZaznamu;
    public void SetCount(int count)
    {
      pocetWasSet = true;
      pocetZaznamu = count;
    }
    protected override object GetContentItem(object dataItem)
    {
      if (dataItem is ICol && !pocetWasSet)
        pocetZaznamu = ((ICol)dataItem).Count;
      return base.GetContentItem(dataItem);
    }
    override protected void FormatContent(object contentItem)
    {
      base.FormatContent(contentItem);
      if (pocetZaznamu > 0)
      {
        int od = -1 * pocetZaznamu - offset;
        int doo = -1 - offset;
        this._tags[1].setAtt("ss:Formula", String.Format("=SUM(R[{0}]C:R[{1}]C)", od, doo));
      }
    }
  }
}
