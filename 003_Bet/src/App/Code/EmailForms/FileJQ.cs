/*
 * Email-form file control whose file content does not come from this form's post. The page carries
 * only a hidden integer, hValue, holding the ID of an UploadFileJQInfo entry that is read from a
 * cache. OnInit reads that ID from the posted form and parses maxSize and fileTypes. OnLoad makes
 * the control a div and registers the client script and its texts. RenderContents shows either the
 * empty picker or the attached file's name and size, depending on whether the cached entry is
 * found. Valide checks the entry for presence, size, type and upload state; ProcessData copies an
 * accepted upload into the target field's folder, records it and clears the hidden ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Xml;

using Bet.AppBase;
using Bet.AppBase.UI;
using static Bet.JellyPot.Admin.JsJellyLib;
using Bet.JellyPot.CmsFieldTypes;
using Bet.JellyPot.Admin;
using GalviRen;
using Bet.JellyPot.UploadFileJQ;

namespace Bet.JellyPot.UI.EmailForms {
	public class FileJQ: BaseElem, IEmailControl {

		/// <summary>Id připraveného souboru.</summary>
		protected int _fileID = 0;

		/// <summary>Info o objektu.</summary>
		protected FileInfo _fInfo;

		/// <summary>Maximální velikost souboru v bajtech.</summary>
		private long _maxSize = 0;

		/// <summary>Povolené typy souborů.</summary>
		private FileUtils.FileTypeList _fileTypes;

		/// <summary>Typ validace.</summary>
		public enum ValidationType {

			/// <summary>Bez kontroly na povinnost.</summary>
			None,

			/// <summary>Pyžaduje, aby soubor byl z formuláře připojen.</summary>
			NotEmpty
		}

		#region validace

		/// <summary>Typ validace.</summary>
		public ValidationType validateAs { get; set; }

		public String errText { get; set; }

		/// <summary>
		/// Receives the message Valide found. Valide fills it only while it is still null, so any
		/// value set beforehand is kept.
		/// </summary>
		public String errTextValue { get; set; }

		/// <summary>Maximální velikost.</summary>
		public String maxSize { get; set; }

		/// <summary>Povolené typy.</summary>
		public String fileTypes { get; set; }
		#endregion

		#region EmailForm

		/// <summary>
		/// Jméno controlu.
		/// </summary>
		public String name {
			get {
				return ID;
			}
		}

		/// <summary>
		/// Atribut určující sloupec v kolekci, do které control/formulář ukládá data.
		/// </summary>
		public string targetField { get; set; }

		/// <summary>
		/// Mají být vyplněné hodnoty do formuláře odeslány také emailem?
		/// Je-li hodnota true, jsou vyplněné hodnoty zařazeny do odesílaného
		/// email.
		/// </summary>
		public bool attachToMail { get; set; }

		/// <summary>Povolení HTML v mailech.</summary>
		public bool allowHtml { get { return false; } }

		/// <summary>
		/// Used only to set the client variable jfile.skipOnSubmitEvent.
		/// </summary>
		public bool skipOnSubmitEvent { get; set; }
		#endregion

		#region IEmailControl
		
		/// <summary>
		/// Hodnota kodovaná ve tvaru definovaném atributem kolekce.
		/// </summary>
		public string EncodedValue
		{
			get {
				if (_fileID != 0)
					return _fileID.ToString();
				else
					return "";
			}
		}

		/// <summary>
		/// Hodnota v textovém typu.
		/// </summary>
		public string TextValue
		{
			get{
				EnsureFileInfo();
				if (_fInfo != null)
					return _fInfo.originalName;
				else
					return "";
			}
		}
		
		/// <summary>
		/// Úplný název dočasného souboru.
		/// </summary>
		public string fullPath
		{
			get {
				EnsureFileInfo();
				if (_fInfo != null)
					return _fInfo.fullLocalName;
				else
					return null;
			}
		}
		
		/// <summary>
		/// Indikuje, zda je připojen soubor.
		/// </summary>
		public bool isFileAttached
		{
			get {
				EnsureFileInfo();
				return _fInfo != null;
			}
		}
		#endregion

		/// <summary>
		/// Vyvolá zareagování na načtené hodnoty FileInfo, nepodaří-li se.
		/// </summary>
		protected void EnsureFileInfo()
		{
			if (_fileID != 0 && _fInfo == null)
				_fInfo = FileInfo.Get(_fileID);
		}
		
		public string attributes { get; set; }
		
		/// <summary>Jméno textNode v aktivním jazyce pro tento control.pro validační hlášky</summary>
		public String textNode { get; set; }

		/// <summary>Jméno hidden pole.</summary>
		protected string hiddenName {
			// Named from the control ID plus "Value"; for example, ID "cv" gives "cvValue". OnInit
			// reads the posted upload ID under this same name.
			get { return ID + "Value"; }
		}

		#region IEmailControl

		/// <summary>Procesy ověření.</summary>
		void IEmailControl.Verify(ref ErrCol errs) {
			EmailForm form = EmailForm.GetEmailForm(this);
			string collectionName = form.GetTargetColName();
			if (collectionName == null) {
				errs.Add("Při použití controlu *FileJQ* je potřeba, aby formulář ukládat data také do kolekce.");
			} else if (targetField == null) {
				errs.Add("Control *FileJQ* musí být navázán na pole v kolekci, tj. je potřeba zadat hodnotu atributu *targetField*.");
			} else {
				Collection col = Collection.GetEmpty(collectionName);
				CmsFieldType ft = col.colType.itemType[targetField];
				if (!(ft is FileType))
					errs.Add("Control *FileJQ* může být navázán pouze na pole typu File.");
			}
			// No enctype check is made, because the content is read from UploadFileJQInfo and not
			// from Request.Files.
			if (!Strings.Compare(Page.Form.Method, "post", Case.Insenzitive))
				errs.Add("Pokud používáte control *FileJQ*, musí být formulář odesílán metodou POST.");

			// Parses maxSize again only to report an unreadable value. OnInit swallows the same
			// exception and keeps its default.
			if (maxSize != null) {
				try {
					_maxSize = FileUtils.ParseFileSize(maxSize);
				} catch (ArgumentException) {
					errs.Add("Control *FileJQ*, nesrozumitelná hodnota v atributu *maxSize*.");
				}
			}
		}

		/// <summary>Procesy po odeslání.</summary>
		public bool Valide() {
			// info o připojeném souboru
			UploadFileJQInfo upInfo = null;
			// An ID of zero or below means nothing is attached. If the cache returns null, the
			// control behaves as if no file were attached.
			if (hValue.Value > 0)
				upInfo = UploadFileJQInfo.GetFromCache(hValue.Value);
			string msg = null;

			// Each check is guarded by msg == null, so only the first failure in the order
			// required, size, type, upload state is reported.
			if (msg == null && validateAs == ValidationType.NotEmpty && upInfo == null)
				msg = GetText(Txt.RequiredFile);
			// Both the estimated and the final size are compared. For example, with _maxSize 1000,
			// estFileSize 900 and fileSize 1200, the second test sets TooLargeSize.
			if (msg == null && _maxSize > 0) {
				if (upInfo != null && upInfo.estFileSize > _maxSize) {
					msg = GetText(Txt.TooLargeSize);
				}
				if (upInfo != null && upInfo.fileSize > _maxSize) {
					msg = GetText(Txt.TooLargeSize);
				}
			}
			if (msg == null && upInfo != null) {
				string uploadFile = upInfo.originalName;
				// The name is converted to ASCII just as ProcessData converts the stored name, so
				// the type test sees the name that will be saved.
				if (PathInfo.restrictNameToAscii)
					uploadFile = FileUtils.SouborNazevAscii(uploadFile);
				if (!_fileTypes.IsFileMatches(uploadFile)) {
					msg = GetText(Txt.IllegalFileType);
				}
			}
			// A failed upload shows the user only the generic retry text, but logs a critical
			// error that lists the cached entry's fields.
			if (msg == null && upInfo != null && !upInfo.isFileOk) {
				msg = GetText(Txt.OtherUploadError);
				StringBuilder infoUpload = new StringBuilder();
				infoUpload.AppendLine("upInfo:");
				infoUpload.AppendLine(String.Format("fileID: {0}", upInfo.fileID));
				infoUpload.AppendLine("originalName: " + upInfo.originalName);
				infoUpload.AppendLine(String.Format("estFileSize: {0}", upInfo.estFileSize));
				infoUpload.AppendLine(String.Format("fileSize: {0}", upInfo.fileSize));
				infoUpload.AppendLine("inputName: " + upInfo.inputName);
				infoUpload.AppendLine(String.Format("createTime: {0}", upInfo.createTime));
				ErrorStruct err = new ErrorStruct(ErrType.Critical, "Unspecified upload error", infoUpload.ToString());
				ErrorUtils.EvidujChybu(err);
			}

			bool ok = msg == null;
			if (errTextValue == null)
				errTextValue = msg;
			if (!ok) {
				// The notValid class is only ever added here, never removed.
				CssUtils.AddClass(this, "notValid");
			}
			return ok;
		}

		/// <summary>Zaznamená, že jiný control našel chybu. Předáno true, je-li FileJQ bez chyby.</summary>
		public void MarkAsValid(bool ok) {
		}

		#endregion
		#region labels
		protected enum Txt {
			AttachFile,
			Uploading,
			RemoveFile,
			RequiredFile,
			TooLargeSize,
			IllegalFileType,
			WaitForUpload,
			OtherUploadError
		}

		/// <summary>Poskytne text.</summary>
		protected string GetText(Txt name) {
			String txt = null;
			Language lang = LangControlUtils.GetLangForControl(this);
			if (textNode != null) {
				// For example, textNode "form/file" with Txt.TooLargeSize looks up
				// "form/file/TooLargeSize".
				txt = TextUtils.GetText(lang, textNode + "/" + name.ToString());
			}
			if (txt == null && (lang.name == "cs")) {
				if (name == Txt.AttachFile)
					txt = "připojit soubor";
				else if (name == Txt.Uploading)
					txt = "přenáším data ...";
				else if (name == Txt.RemoveFile)
					txt = "odebrat soubor";
				else if (name == Txt.RequiredFile)
					txt = "Soubor musí být připojen.";
				else if (name == Txt.TooLargeSize)
					txt = "Připojený soubor je příliš velký.";
				else if (name == Txt.IllegalFileType)
					txt = "Připojený soubor není povoleného typu.";
				else if (name == Txt.WaitForUpload)
					txt = "Počkejte prosím, než se dokončí odeslání všech souborů.";
				else if (name == Txt.OtherUploadError)
					txt = "Při uploadu souboru došlo k chybě. Připojte prosím soubor znovu.";
			} else if (txt == null) {
				if (name == Txt.AttachFile)
					txt = "attach file";
				else if (name == Txt.Uploading)
					txt = "uploading ...";
				else if (name == Txt.RemoveFile)
					txt = "remove file";
				else if (name == Txt.RequiredFile)
					txt = "File must be attached.";
				else if (name == Txt.TooLargeSize)
					txt = "Attached file is too large.";
				else if (name == Txt.IllegalFileType)
					txt = "Attached file is not of allowed type.";
				else if (name == Txt.WaitForUpload)
					txt = "Please wait until file upload have been finished.";
				else if (name == Txt.OtherUploadError)
					txt = "An error occurred during file upload. Please reattach the file.";
			}
			return txt;
		}
		#endregion

		/// <summary>Kontstruktor.</summary>
		public FileJQ(): base() {
			// hValue must exist before OnInit, which sets its ID and value; Reset, Valide,
			// RenderContents and ProcessData all read it.
			hValue = new HiddenInt();
		}

		/// <summary>Skrited pro hodnotu připojeného souboru.</summary>
		protected AppBase.UI.HiddenInt hValue;

		/// <summary>Proces přiřazen události ControlInit.</summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			if (ID == null)
				throw new CmsArgumentException("Control <f:jfile> musí mít určen atribut id.");
			EmailForm.RegisterEmailControl(this);

			hValue.ID = hiddenName;
			// Restores the cached upload ID across postbacks. On a first request, Reset in OnLoad
			// then sets it to 0.
			hValue.Value = Conv.ToInt(Page.Request.Form[hiddenName]);

			TextControlUtils.CheckTextNodeVsLanguages(this, textNode);
			TextControlUtils.EnsureTextNode(this, textNode);
			// The default 20971520 bytes is 20 × 1024 × 1024. An unparsable maxSize is ignored
			// here and reported by Verify instead.
			_maxSize = 20971520;
			if (maxSize != null) {
				try {
					_maxSize = FileUtils.ParseFileSize(maxSize);
				} catch {
				}
			}
			_fileTypes = FileUtils.ParseFileTypes(fileTypes);
		}

		/// <summary>Skript pro inicializaci.</summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!Page.IsPostBack) {
				Reset();
			}
			// The element becomes a div container; RenderContents writes the actual file input
			// inside it.
			_tag = "div";

			CssUtils.AddClass(this, "jFileContainer");

			Dictionary<string, string> attr = AttributeUtils.ParseDataAttributes(attributes, this);
			if (attr != null)
				foreach (string key in attr.Keys) {
					string value = attr[key];
					this.setAtt(key, value);
				}


			// Registers the client script and the jfile settings the rendered markup uses:
			// application path, submit flag and the uploading, delete and wait messages.
			ClientFileJQ.Register();

			JsUtils.RegisterJsNamespace("jfile", "BetJs.Jelly.Frontend.FileJQ");
			JsUtils.RegisterJsVariableOnce("jfile.appPath", Glob.AppPath);

			JsUtils.RegisterJsVariableOnce("jfile.skipOnSubmitEvent", skipOnSubmitEvent);
			JsObject msgs = new JsObject();
			msgs["uploading"] = GetText(Txt.Uploading);
			msgs["delete"] = GetText(Txt.RemoveFile);
			msgs["wait"] = GetText(Txt.WaitForUpload);
			JsUtils.RegisterJsVariableOnce("jfile.msgs", msgs);
		}

		/// <summary>Vykonáme generování vnitřního kódu.</summary>
		protected override void RenderContents(HtmlTextWriter w) {

			// info o připojeném souboru
			UploadFileJQInfo upInfo = null;
			// The same cache lookup as in Valide; a null entry selects the empty-picker layout.
			if (hValue.Value > 0)
				upInfo = UploadFileJQInfo.GetFromCache(hValue.Value);

			hValue.RenderControl(w);
			// Each fragment starts with a space so it can follow title="" inside the input tag.
			// fileTypes is passed through HtmlUtils.ToHtmlAttribute.
			StringBuilder attr = new StringBuilder();
			if (_maxSize > 0)
				attr.AppendFormat(" data-maxSize=\"{0}\"", _maxSize);
			if (fileTypes != null)
				attr.AppendFormat(" data-fileTypes=\"{0}\"", HtmlUtils.ToHtmlAttribute(fileTypes));
			// Není připojen
			if (upInfo == null) {
				// Both containers are written in either layout, with the unused one hidden by
				// display: none.
				w.Write(String.Format(@"
	<div class=""jFileContentButton"">
		<input type=""file"" class=""jFile"" name=""{0}"" title=""""{1} />
		<span class=""jFileBt"">{2}</span>
	</div>
	<div class=""jFileContentFile"" style=""display: none;"">
		<p class=""jFileName""></p>
		<p class=""jFileAction""></p>
	</div>
", name, attr, GetText(Txt.AttachFile)));
				return;
			}
			// Uses the final size only for an upload marked OK whose size is non-zero; otherwise
			// it uses the estimate. For example, isFileOk false with estFileSize 5000 gives nbytes
			// 5000.
			long nbytes = upInfo.isFileOk ? upInfo.fileSize : 0;
			nbytes = nbytes != 0 ? nbytes : upInfo.estFileSize;
			string size = FileUtils.FileSizeAsText(nbytes, 1024);
			// The original file name is HTML-encoded before it is written into the markup.
			w.Write(String.Format(@"
	<div class=""jFileContentButton"" style=""display: none;"">
		<input type=""file"" class=""jFile"" name=""{0}"" title=""""{1} />
		<span class=""jFileBt"">{2}</span>
	</div>
	<div class=""jFileContentFile"">
		<p class=""jFileName""><span class=""fileName"">{3}</span
			> <span class=""fileSize"">({4})</span></p>
		<p class=""jFileAction""><span class=""actionLink"" onclick=""jfile.RemoveFile(this);""
			>{5}</span></p>
	 </div>
", name, attr, GetText(Txt.AttachFile), HttpUtility.HtmlEncode(upInfo.originalName), size, GetText(Txt.RemoveFile)));
		}

		/// <summary>Reset po prvním načtení stránky.</summary>
		public void Reset() {
			// Zero means no attached upload for RenderContents, Valide and ProcessData.
			hValue.Value = 0;
		}

		/// <summary>Uloží odeslané hodnoty.</summary>
		void IEmailControl.ProcessData() {
			UploadFileJQInfo upInfo = null;
			if (hValue.Value > 0)
				upInfo = UploadFileJQInfo.GetFromCache(hValue.Value);
			// Only a cached upload marked OK is stored. The cast below relies on Verify having
			// found a FileType field.
			if (upInfo != null && upInfo.isFileOk) {
				EmailForm form = EmailForm.GetEmailForm(this);
				Collection col = Collection.GetEmpty(form.GetTargetColName());
				FileType ft = (FileType)col.colType.itemType[targetField];
				PathInfo pi = ft.pathInfo;

				// fName keeps the user's name for the record; restFName may be reduced to ASCII
				// and names the stored file.
				string fName = Path.GetFileName(upInfo.originalName);
				string restFName = Path.GetFileName(upInfo.originalName);
				if (PathInfo.restrictNameToAscii)
					restFName = FileUtils.SouborNazevAscii(restFName);
				PathInfo upiFile = pi.CopyForUniqueFileName(restFName);
				// Writes the cached upload to the unique path computed from the field's PathInfo.
				upInfo.SaveAs(upiFile);
				_fileID = FileDbUtils.Add(0, targetField, upiFile, fName, "");
			}

			// Cleared whether or not a file was saved, so a later render shows the empty picker.
			hValue.Value = 0;
		}


	}

}
