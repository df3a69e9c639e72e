/*
 * Admin page that exports the current language's translations as a downloadable indented UTF-8 XML
 * file, and imports an uploaded XML file into a language picked from a dropdown. OnInit wires both
 * buttons, and OnLoad runs the access checks and fills the dropdown before either click handler
 * runs. The import handler swaps the upload form for a result label and reports either success, a
 * parse error or the importer's collected errors.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Bet.AppBase.UI;
using Bet.JellyPot;
using GalviRen;

namespace Bet.JellyPot.Admin
{
    public partial class LangExi : System.Web.UI.Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            btExport.Click += btExport_Click;
            btImport.Click += btImport_Click;
        }

        protected override void OnLoad(EventArgs e)
        {
            PageUtils.Expires();

            // Uploaded files only reach Request.Files when the form posts as multipart, so the
            // import needs this on every load.
            Page.Form.Enctype = "multipart/form-data";

            // Allows up to 900 seconds for the request, since a large export or import can run
            // long.
            HttpContext.Current.Server.ScriptTimeout = 900;

            // The checks run in order: admin disabled logs the user off, then non-sysadmins and a
            // disabled import/export feature are both denied.
            if (!Glob.IsAdminEnabled) LoginUtils.LogOff();

            if (!Glob.User.rights.isSysAdmin) SecureUtils.DenyAdmin();

            if (!Glob.IsLangExiEnabled) SecureUtils.DenyAdmin();

            // With no languages defined, only the "no languages" panel is shown in place of the
            // normal one.
            if (!LangUtils.isAnyLang)
            {
                divNormal.Visible = false;
                divNoLangs.Visible = true;
            }
            else
            {
                divNormal.Visible = true;
                divNoLangs.Visible = false;
            }

            // The dropdown is bound only on the first load, so a posted-back selection is kept for
            // the import.
            if (!Page.IsPostBack)
            {
                LangDefinition[] langs = LangUtils.GetLangDefinitions();

                selImportLanguage.DataValueField = "name";
                selImportLanguage.DataTextField = "title";
                selImportLanguage.DataSource = langs;
                selImportLanguage.DataBind();

                // Preselects the user's current language.
                selImportLanguage.Value = Glob.Lang.name;

                divImportForm.Visible = true;
                divImportVysledek.Visible = false;
            }
        }

        void btExport_Click(object sender, EventArgs e)
        {
            // Export always uses the current language, not the dropdown selection.
            System.Xml.XmlDocument document = TranslateUtils.Export(Glob.Lang);

            System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
            settings.Encoding = System.Text.Encoding.GetEncoding("utf-8");
            settings.Indent = true;

            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(HttpContext.Current.Response.OutputStream, settings))
            {
                document.Save(writer);

                HttpContext.Current.Response.ContentType = "text/xml";
                
                // The file name is the project name and language name, e.g. project "web" and
                // language "cs" give "web_cs.xml".
                string fileName = string.Format("{0}_{1}.xml", Glob.projectName, Glob.Lang.name);
                DownloadUtils.AddContentDispositionHeader(fileName);

                RedirectUtils.End();
            }
        }

        void btImport_Click(object sender, EventArgs e)
        {
            HttpPostedFile soub = HttpContext.Current.Request.Files["soub"];

            // The result panel replaces the form on every import attempt, including failed ones.
            divImportForm.Visible = false;
            divImportVysledek.Visible = true;

            // A missing or zero-length upload skips parsing and shows the warning in the else
            // branch.
            if (soub != null && soub.ContentLength > 0)
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities referenced by
                // the uploaded file.
                xmlDoc.XmlResolver = null;
                try
                {
                    xmlDoc.Load(soub.InputStream);
                }
                catch (System.Xml.XmlException xmlExc)
                {
                    lbImportVysledek.Text = string.Format("Chyba parsovaní XML souboru.<br />{0}", xmlExc.Message);
                    lbImportVysledek.Class = "warn";

                    // A parse error stops here, so nothing is imported from a malformed file.
                    return;
                }

                //o jaký jazyk se jedná
                Language oLang = Language.Get(selImportLanguage.Value);

                // The target language comes from the dropdown, so an import can go into a
                // different language than the one exported.
                TranslateImporter importer = new TranslateImporter(oLang);
                importer.Import(xmlDoc);

                if (importer.isNoErrs)
                {
                    lbImportVysledek.Text = "Hotovo, ok";
                    lbImportVysledek.Class = "ok";
                }
                else
                {
                    // Each importer error goes on its own line.
                    lbImportVysledek.Text = "Hotovo s chybami<br />" + Strings.Join("<br />", importer.errs);
                    lbImportVysledek.Class = "warn";
                }
            }
            else
            {
                lbImportVysledek.Text = "Nebyl připojen žádný soubor.";
                lbImportVysledek.Class = "warn";
            }
        }
    }
}
