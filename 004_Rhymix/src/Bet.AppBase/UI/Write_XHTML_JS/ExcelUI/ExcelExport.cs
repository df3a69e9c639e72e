/*
 * Turns a page section into a downloadable SpreadsheetML workbook. On load it sets response
 * headers for a non-cached attachment and data-binds its whole subtree. At render it wraps the
 * children's output in the Workbook root element with the spreadsheet namespaces.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using GalviRen;
using Bet.AppBase.UI;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Bet.AppBase.ExcelUI
{
  public class ExcelExport : System.Web.UI.Control
  {
    protected string _fileName;
    public string fileName
    {
      get { return _fileName; }
      set { _fileName = value; }
    }
    protected bool _testOnly;
    public bool testOnly
    {
      get { return _testOnly; }
      set { _testOnly = value; }
    }
    override protected void OnLoad(EventArgs e)
    {
      this.Page.Response.Expires = 0;
      this.Page.Response.CacheControl = "private";
      // With testOnly the attachment headers are skipped, and the response keeps its default
      // content type.
      if (!testOnly)
      {
        this.Page.Response.ContentType = "application/octet-stream";
        var fil = fileName;
        if (fil == null || fil.Trim() == "")
          fil = "export.xls";
        // Only .xls or .xml are kept, in any letter case; any other extension is replaced. E.g.
        // "report.csv" becomes "report.xls" and "data" becomes "data.xls".
        if (!Path.GetExtension(fil).Compare(".xls", Case.Insenzitive) &&
          !Path.GetExtension(fil).Compare(".xml", Case.Insenzitive))
        {
          fil = Path.GetFileNameWithoutExtension(fil) + ".xls";
        }
        this.Page.Response.AddHeader("Content-Disposition", "attachment; filename=" + fil);
      }
      // Binding happens in OnLoad, so every descendant has its text and attributes before Render.
      this.DataBind();
    }
    override protected void Render(HtmlTextWriter w)
    {
      w.Write(@"<?xml version=""1.0""?>
<?mso-application progid=""Excel.Sheet""?>
<Workbook xmlns=""urn:schemas-microsoft-com:office:spreadsheet""
 xmlns:o=""urn:schemas-microsoft-com:office:office""
 xmlns:x=""urn:schemas-microsoft-com:office:excel""
 xmlns:ss=""urn:schemas-microsoft-com:office:spreadsheet""
 xmlns:html=""http://www.w3.org/TR/REC-html40"">");
      base.Render(w);
      w.Write("</Workbook>");
    }
  }
}
