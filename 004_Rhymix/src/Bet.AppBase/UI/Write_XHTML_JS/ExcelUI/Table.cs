/*
 * Wraps its children in a single Table element.
 */
using GalviRen;

namespace Bet.AppBase.ExcelUI
{
  public class Table : ExDiv
  {
    public Table()
      : base("Table")
    {
    }
  }
}
