/*
 * Writes the contents of a styles file straight into the output instead of rendering children.
 * With no href it reads the default file and, unless its parent is a Styles control, wraps it in a
 * Styles element. A file given by href is written without the wrapper.
 */
using GalviRen;
using Bet.AppBase.UI;
using System.Web;
using System.Text;

namespace Bet.AppBase.ExcelUI
{  
  public class Style : System.Web.UI.Control
  {
    public string href { get; set; }

    override protected void Render(System.Web.UI.HtmlTextWriter w)
    {
      var excelStyle = (this.Parent is Styles);
      bool defReading = Strings.IsNullOrEmpty(href);

      var render = !excelStyle && defReading;
      if (defReading)
        this.href = "/appBase/css/excel2.xml";

      string csspath = null;
      
      // href is combined with the application path, mapped to a physical file and read as UTF-8.
      csspath = HttpContext.Current.Server.MapPath(
        PathUtils.CombineS(Glob.Current.AppPath, href));

      string obsah = null;
      try
      {
        obsah = FileUtils.GetFileContent(csspath, Encoding.UTF8);
      }
      catch (System.IO.DirectoryNotFoundException ex)
      {
        // A missing directory or file is reported as an error on the href attribute of this
        // control.
        throw new ControlAttributeException("{0} (control ex:Style, atribut href)", ex.Message);
      }
      catch (System.IO.FileNotFoundException ex)
      {
        throw new ControlAttributeException("{0} (control ex:Style, atribut href)", ex.Message);
      }

      if (render) w.WriteLine("<Styles>");
      w.Write(obsah);
      if (render) w.WriteLine("</Styles>");

    }
  }
}
