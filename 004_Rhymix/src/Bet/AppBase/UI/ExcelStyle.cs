using System;
using System.IO;
using System.Web;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI
{
    /// <summary>
    /// HTML kod s definicemi stylu pro export do Excelu.
    /// Pokud neni href nastaven, pouzije se soubor Glob.Current.AppBase_Path + "/css/excel.css".
    /// </summary>
    public class ExcelStyle : Control
    {
        /// <summary>Relativni cesta k souboru se stylama k excelu.</summary>
        public string href { get; set; }

        protected override void Render(HtmlTextWriter w)
        {
            // An empty href is replaced on the property itself, so the default path stays on the
            // control.
            if (href == null || href == "") href = Glob.Current.AppBase_Path + "/css/excel.css";
            // href is resolved against Glob.Current.AppPath and then mapped to a physical file.
            string fullpath = HttpContext.Current.Server.MapPath(PathUtils.CombineS(Glob.Current.AppPath, href));
            string content = null;
            try
            {
                content = FileUtils.GetFileContent(fullpath);
            }
            catch (DirectoryNotFoundException ex)
            {
                throw new Exception(string.Format("{0} (control ExcelStyle, atribut href)", ex.Message), ex);
            }
            catch (FileNotFoundException ex)
            {
                throw new Exception(string.Format("{0} (control ExcelStyle, atribut href)", ex.Message), ex);
            }

            // The file is copied into the output so the exported document carries its styles with
            // it.
            w.WriteLine("<style media=\"all\" type=\"text/css\">");
            w.Write(content);
            w.WriteLine("</style>");
        }
    }
}
