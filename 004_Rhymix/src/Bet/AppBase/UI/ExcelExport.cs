/*
 * Turns the page into an Excel 2003 download. On load it disables caching and, unless testOnly is
 * set, sends a binary content type and an attachment header. At render it wraps the child
 * controls' output in an XHTML document that declares the Office Excel namespace, so child cells
 * can use x: attributes.
 */
using System;
using System.Web;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI
{
    /// <summary>
    /// Export obsahu do formátu pro Excel.<br />
    /// Vykreslí soubor s formatem Excell 2003.
    /// </summary>
    public class ExcelExport : System.Web.UI.Control
    {
        protected string _fileName;
        protected bool _testOnly;
        /// <summary>
        /// Název souboru, do kterého je obsah vygenerován. Defaultně 'export.xls'.
        /// </summary>
        public string fileName { get { return _fileName; } set { _fileName = value; } }
        /// <summary>
        /// Pokud je True, nenastavují se hlavičky pro stažení souboru.
        /// </summary>
        public bool testOnly { get { return _testOnly; } set { _testOnly = value; } }

        protected override void OnLoad(EventArgs e)
        {
            Page.Response.Expires = 0;
            Page.Response.CacheControl = "private";
            if (!testOnly)
            {
                Page.Response.ContentType = "application/octet-stream";
                string fileName = this.fileName;
                // A null or whitespace-only name falls back to export.xls.
                if (fileName == null || fileName.Trim() == "") fileName = "export.xls";
                // The extension is compared case-insensitively. Any other extension is replaced,
                // so report.csv becomes report.xls. A name with no extension gets .xls appended.
                // GetFileNameWithoutExtension also drops any directory part.
                if (!Strings.Compare(System.IO.Path.GetExtension(fileName), ".xls", Case.Insenzitive))
                {
                   fileName = System.IO.Path.GetFileNameWithoutExtension(fileName) + ".xls";
                }
                Page.Response.AddHeader("Content-Disposition", string.Format("attachment; filename={0}", fileName));
            }
        }

        protected override void Render(HtmlTextWriter w)
        {
           w.Write(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Strict//EN""
   SYSTEM ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd"">
<html xmlns=""http://www.w3.org/1999/xhtml"" xmlns:x=""urn:schemas-microsoft-com:office:excel"">");
            base.Render(w);
            w.Write("</html>");
        }
    }
}
