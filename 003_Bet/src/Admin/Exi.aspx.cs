/*
 * Exports site content as a downloadable XML file and imports such a file from an upload, for a
 * system administrator only. The export handlers serialize the document from ExportUtils straight
 * into the response. An import loads the uploaded XML and reads the root element name and its
 * exportVersion attribute. GetImporter then picks an importer class, in test or live mode
 * according to the checkbox, and its error list is bound to a repeater. SetErrCssClass, GetHead
 * and GetDetails format single error entries.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using Bet.AppBase;
using Bet.AppBase.UI;
using Bet.JellyPot;
using GalviRen;


namespace Bet.JellyPot.Admin {
	public partial class Exi : System.Web.UI.Page {
		#region controls
		protected Div divExplicitMode;
		protected Div divExportOnly;
		protected System.Web.UI.WebControls.Button btExport11;
		protected System.Web.UI.WebControls.Button btExport21;
		protected System.Web.UI.WebControls.Button btExport22;
		protected Span lbExportVysledek;

		protected Div divImportSkipDelete;
		protected Div divImportForm;
		protected Div divImportVysledek;
		protected Check chTestOnly;
		protected System.Web.UI.WebControls.Button btImport;
		protected Span lbImportVysledek;
		protected SimpleRepeater rpCheckImport;
		#endregion


		#region Events
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			btExport21.Click += btExport21_Click;
			btExport22.Click += btExport22_Click;
			btImport.Click += btImport_Click;
		}

		protected override void OnLoad(EventArgs e) {
			// nestačí <meta> nastavené v admin/_Root.master
			PageUtils.Expires();

			// práce se soubory
			Page.Form.Enctype = "multipart/form-data";
			HttpContext.Current.Server.ScriptTimeout = 900; // 900 = 15 minut

			// je administrace povolena? platí při importu
			if (!Glob.IsAdminEnabled) LoginUtils.LogOff();
			if (!Glob.User.rights.isSysAdmin) SecureUtils.DenyAdmin();


			// nastavení, co zobrazovat
			divExplicitMode.Visible = ExiOptions.exportExplicit;
			divExportOnly.Visible = ExiOptions.exportOnly != null;
			divImportSkipDelete.Visible = ExiOptions.importSkipDeleteContent;

			// On first load the import form is shown with test-only checked, so a submit without
			// changes runs only a test import.
			if (!Page.IsPostBack) {
				divImportForm.Visible = true;
				divImportVysledek.Visible = false;
				chTestOnly.Value = true;
			}

			// Of the three export buttons, only the 2.2 export is offered; btExport11 has no
			// handler wired in OnInit.
			btExport11.Visible = false;
			btExport21.Visible = false;
			btExport22.Visible = true;
		}

		private void btExport21_Click(object sender, EventArgs e) {
			// Before the export is built, the context flag for content caching is set to false for
			// this request.
			HttpContext.Current.Items[Cx.DisableCxCaching] = false;
			SendExport(ExportUtils.XmlExport21());
		}

		private void btExport22_Click(object sender, EventArgs e) {
			// povolení caching
			HttpContext.Current.Items[Cx.DisableCxCaching] = false;

			// serializace
			SendExport(ExportUtils.XmlExport22());
		}

		private void SendExport(XmlDocument xmlDoc) {
			// odeslat data
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = Encoding.GetEncoding("utf-8");
			settings.Indent = true;

			// The document is written indented in UTF-8 directly to the response stream, without a
			// buffer.
			using (XmlWriter xmlWriter = XmlWriter.Create(HttpContext.Current.Response.OutputStream, settings)) {
				xmlDoc.Save(xmlWriter);
				HttpContext.Current.Response.ContentType = "text/xml";
				// The download name is the project name followed by "_content.xml".
				DownloadUtils.AddContentDispositionHeader(string.Format("{0}_content.xml", Glob.projectName));
				RedirectUtils.End();
			}
		}

		private void btImport_Click(object sender, EventArgs e) {
			// dostaneme soubor z formu
			HttpPostedFile upFile = HttpContext.Current.Request.Files["soub"];

			// zobrazení obrazovky s výsledkem importu
			divImportForm.Visible = false;
			divImportVysledek.Visible = true;

			// A missing upload field and a zero-length file both end in the NoFile warning.
			if (upFile != null && upFile.ContentLength > 0) {
				// načtení XML
				XmlDocument xmlDoc = new XmlDocument();
				// With no resolver, the loader does not fetch external DTDs or entities that the
				// uploaded file refers to.
				xmlDoc.XmlResolver = null;
				try {
					xmlDoc.Load(upFile.InputStream);
				}
				catch (XmlException ex) {
					lbImportVysledek.Text = TextUtils.GetAdminText("/Exi/Import/Results/BadXml");
					// A parse failure is shown as a single ERR entry with the parser's message, in
					// the same repeater used for importer errors.
					ErrMsg errMsgXml = new ErrMsg(ErrType.ERR);
					errMsgXml.msg = ex.Message;
					rpCheckImport.DataSource = new ErrMsg[] { errMsgXml };
					rpCheckImport.DataBind();
					lbImportVysledek.AddClass("resultErr");
					return;
				}

				// test-only
				bool testOnly = chTestOnly.Value;
				// The prefix marks the result messages of a dry run.
				string testString = testOnly ? "Test: " : "";

				// podle verze
				IXmlImporter xmlImporter = null;
				// Both root names are handled the same way. Any other root leaves the importer
				// null and ends in the BadVersion message.
				if (xmlDoc.DocumentElement.Name == "WebInContent") {
					string exportVersion = XmlUtils.Attribute(xmlDoc.DocumentElement, "exportVersion");
					xmlImporter = GetImporter(exportVersion, testOnly);
				}
				else if (xmlDoc.DocumentElement.Name == "JellyPotContent") {
					string exportVersion = XmlUtils.Attribute(xmlDoc.DocumentElement, "exportVersion");
					xmlImporter = GetImporter(exportVersion, testOnly);
				}

				// verze neznáma
				if (xmlImporter == null) {
					lbImportVysledek.Text = TextUtils.GetAdminText("/Exi/Import/Results/BadVersion");
					lbImportVysledek.AddClass("resultErr");
					return;
				}

				// import
				xmlImporter.Import(xmlDoc);

				// zobrazení výsledku importu
				if (xmlImporter.isNoErrs) {
					lbImportVysledek.Text = testString + TextUtils.GetAdminText("/Exi/Import/Results/DoneOk");
					lbImportVysledek.AddClass("resultOk");
				}
				else {
					lbImportVysledek.Text = testString + TextUtils.GetAdminText("/Exi/Import/Results/DoneWithErr");
					lbImportVysledek.AddClass("resultWarn");
					// The importer's error list is bound for display only when it reports errors.
					rpCheckImport.DataSource = xmlImporter.errs;
					rpCheckImport.DataBind();
				}
			}
			else {
				lbImportVysledek.Text = TextUtils.GetAdminText("/Exi/Import/Results/NoFile");
				lbImportVysledek.AddClass("resultWarn");
				}
		}
		#endregion


		/// <summary>
		/// Maps an exportVersion value to an importer. Versions 1.0 and 1.1 share the 1.1
		/// importers; 2.0, 2.1 and 2.2 share the 2.0 importers and differ only in the ExiVersion
		/// passed in. asTest selects the test variant. For example, "2.1" with asTest false gives
		/// XmlImporter20 with Ver21. Any other value, null included, returns null.
		/// </summary>
		protected IXmlImporter GetImporter(string ver, bool asTest) {
			IXmlImporter importer = null;
			if ((ver == "1.0" || ver == "1.1") && asTest) {
				importer = new XmlTestImporter11();
				return importer;
			}
			if ((ver == "1.0" || ver == "1.1") && !asTest) {
				importer = new XmlImporter11();
				return importer;
			}
			else if (ver == "2.0" & asTest) {
				importer = new XmlTestImporter20(ExiVersion.Ver20);
				return importer;
			}
			else if (ver == "2.0" & !asTest) {
				importer = new XmlImporter20(ExiVersion.Ver20);
				return importer;
			}
			else if (ver == "2.1" & asTest) {
				importer = new XmlTestImporter20(ExiVersion.Ver21);
				return importer;
			}
			else if (ver == "2.1" & !asTest) {
				importer = new XmlImporter20(ExiVersion.Ver21);
				return importer;
			}
			else if (ver == "2.2" & asTest) {
				importer = new XmlTestImporter20(ExiVersion.Ver22);
				return importer;
			}
			else if (ver == "2.2" & !asTest) {
				importer = new XmlImporter20(ExiVersion.Ver22);
				return importer;
			}
			return importer;
		}

		/// <summary>
		/// Styles an error entry by severity. ERR and WRN add a css class and a localized tooltip,
		/// any other type gets only the tooltip, and the item's text is cleared in every branch.
		/// </summary>
		protected void SetErrCssClass(ErrMsg errMsg, RpItem c) {
			// css
			if (errMsg.errType == ErrType.ERR) {
				c.AddClass("err");
				c.title = TextUtils.GetAdminText("/Misc/Log/Err");
				c.Text = "";
			}
			else if (errMsg.errType == ErrType.WRN) {
				c.AddClass("wrn");
				c.title = TextUtils.GetAdminText("/Misc/Log/Wrn");
				c.Text = "";
			}
			else {
				c.title = TextUtils.GetAdminText("/Misc/Log/Else");
				c.Text = "";
			}
			c.Allways = true;
		}

		/// <summary>
		/// Matches text between two asterisks that contains no angle brackets. Because the
		/// quantifier is lazy, "*a* or *b*" gives two matches instead of one match spanning both.
		/// </summary>
		protected static Regex reName = new Regex(@"\*(?<obsah>[^<>]+?)\*", RegexOptions.Compiled);

		// zvýrazňuje gramatické jméno uzavřené v hvězdičkách (např. *commons/gallery_image*)
		protected string GetHead(ErrMsg errMsg) {
			string s = errMsg.msg;
			if (s != null)
				s = reName.Replace(s, "<strong>${obsah}</strong>");
			return s;
		}

		// zvýrazňuje gramatické jméno uzavřené v hvězdičkách (např. *commons/gallery_image*)
		protected string GetDetails(ErrMsg errMsg) {
			string s = errMsg.details;
			if (s != null)
				s = reName.Replace(s, "<strong>${obsah}</strong>");
			return s;
		}
	}
}
