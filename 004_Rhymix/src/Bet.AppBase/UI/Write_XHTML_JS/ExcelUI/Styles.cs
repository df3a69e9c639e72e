/*
 * Writes a Styles element on separate lines around the markup its child controls render.
 */
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.AppBase.ExcelUI
{  
  public class Styles : System.Web.UI.Control
  {
    override protected void Render(System.Web.UI.HtmlTextWriter w)
    {
      w.WriteLine("<Styles>");
      RenderChildren(w);
      w.WriteLine("</Styles>");
    }
  }
}
