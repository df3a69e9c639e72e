/*
 * Renders a plain file input inside an email form and, on submit, saves the posted file to disk
 * and records it in the file database. OnInit registers the control with its EmailForm, and OnLoad
 * turns the element into a self-closing input of type file, named by the control ID. Verify checks
 * that the form saves to a collection whose targetField is a FileType field, and that the page
 * form posts as multipart/form-data. ProcessData writes the upload and keeps the new record ID in
 * _fileID. EncodedValue reads that ID directly, while TextValue, fullPath and isFileAttached
 * answer from _fInfo, which is loaded lazily.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Bet.AppBase;
using Bet.AppBase.UI;
using Bet.JellyPot.CmsFieldTypes;
using GalviRen;

namespace Bet.JellyPot.UI.EmailForms {
	public class File: BaseElem, IEmailControl {

		/// <summary>Id připraveného souboru.</summary>
		protected int _fileID = 0;

		/// <summary>Info o objektu.</summary>
		protected FileInfo _fInfo;

		#region EmailForm
		/// <summary>Jméno controlu.</summary>
		public String name {
			get { return ID; }
		}
		#endregion

		#region properties
		public string errText { get { return null; } }

		public string errTextValue { get { return null; } }

		/// <summary>Atribut určující sloupec v kolekci, do které control ukládá data.</summary>
		public string targetField { get; set; }

		/// <summary>Má být soubor přiložen k odesílanému mailu?</summary>
		public bool attachToMail { get; set; }
		#endregion

		#region IEmailControl
		
		/// <summary>Povolení HTML v mailech.</summary>
		public bool allowHtml { get { return false; } }

		/// <summary>Hodnota kodovaná ve tvaru definovaném atributem kolekce.</summary>
		public string EncodedValue {
			get {
				// With no saved upload the encoded value is an empty string, not "0".
				if (_fileID != 0)
					return _fileID.ToString();
				else
					return "";
			}
		}

		/// <summary>Hodnota v textovém typu.</summary>
		public string TextValue {
			get{
				EnsureFileInfo();
				if (_fInfo != null)
					return _fInfo.originalName;
				else
					return "";
			}
		}
		
		/// <summary>Úplný název dočasného souboru.</summary>
		public string fullPath {
			get {
				EnsureFileInfo();
				if (_fInfo != null)
					return _fInfo.fullLocalName;
				else
					return null;
			}
		}
		
		/// <summary>Indikuje, zda je připojen soubor.</summary>
		public bool isFileAttached {
			get {
				EnsureFileInfo();
				return _fInfo != null;
			}
		}
		#endregion

		/// <summary>Vyvolá zareagování na načtené hodnoty FileInfo, nepodaří-li se.</summary>
		protected void EnsureFileInfo()
		{
			// Loads the record once and keeps it. While _fileID is zero, _fInfo stays null and the
			// callers return their empty values.
			if (_fileID != 0 && _fInfo == null)
				_fInfo = FileInfo.Get(_fileID);
		}

		public string attributes { get; set; }

		#region IEmailControl
		/// <summary>Procesy ověření.</summary>
		void IEmailControl.Verify(ref ErrCol errs)
		{
			EmailForm form = EmailForm.GetEmailForm(this);
			string collectionName = form.GetTargetColName();
			if (collectionName == null) {
				errs.Add("Při použití controlu *File* je potřeba, aby formulář ukládat data také do kolekce.");
			} else if (targetField == null) {
				errs.Add("Control *File* musí být navázán na pole v kolekci, tj. je potřeba zadat hodnotu atributu *targetField*.");
			} else {
				Collection col = Collection.GetEmpty(collectionName);
				CmsFieldType ft = col.colType.itemType[targetField];
				if (!(ft is FileType))
					errs.Add("Control *File* může být navázán pouze na pole typu File.");
			}
			// This check returns early, so the enctype error below is only reported once the
			// method is already POST.
			if (!Strings.Compare(Page.Form.Method, "post", Case.Insenzitive)) {
				errs.Add("Pokud používáte control *File*, musí být formulář odesílán metodou POST.");
				return;
			}
			if (!Strings.Compare(Page.Form.Enctype, "multipart/form-data", Case.Insenzitive)) {
				errs.Add("Pokud používáte control *File*, musí atribut *enctype* hlavního formuláře nastaven na hodnotu *multipart/form-data*.");
				return;
			}
		}

		/// <summary>Procesy po odeslání.</summary>
		public bool Valide() { return true; }

		/// <summary>Zaznamená, že jiný control našel chybu. Předáno true, je-li File bez chyby.</summary>
		public void MarkAsValid(bool ok) {}
		#endregion

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			if (ID == null)
				throw new CmsArgumentException("Control <f:file> musí mít určen atribut id.");
			EmailForm.RegisterEmailControl(this);
		}

		/// <summary>Skript pro inicializaci.</summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!Page.IsPostBack) {
				this.Reset();
			}
			this._selfClosing= true;
			this._tag = "input";
			this.setAtt("type", "file");
			this.setAtt("name", name);
			Dictionary<string,string> attr = AttributeUtils.ParseDataAttributes(attributes, this);
			if (attr != null)
				foreach(string key in attr.Keys) {
					string value = attr[key];
					this.setAtt(key, value);
				}
		}

		public void Reset() { }

		/// <summary>Uloží odeslané hodnoty.</summary>
		void IEmailControl.ProcessData() {
			HttpPostedFile postFile = System.Web.HttpContext.Current.Request.Files[name];
			// A missing request field or an empty file name (no file chosen) leaves _fileID
			// unchanged, so the control reports no attachment.
			if (postFile != null && !string.IsNullOrEmpty(postFile.FileName)) {
				EmailForm form = EmailForm.GetEmailForm(this);
				Collection col = Collection.GetEmpty(form.GetTargetColName());
				// The cast relies on Verify having found that targetField is a FileType field.
				FileType ft = (FileType)col.colType.itemType[targetField];
				PathInfo pi = ft.pathInfo;

				// Path.GetFileName drops any client directory part. fName keeps the user's name
				// for the database record, while restFName may be reduced to ASCII and names the
				// stored file.
				string fName = Path.GetFileName(postFile.FileName);
				string restFName = Path.GetFileName(postFile.FileName);
				if (PathInfo.restrictNameToAscii)
					restFName = FileUtils.SouborNazevAscii(restFName);
				PathInfo upiFile = pi.CopyForUniqueFileName(restFName);
				// CopyForUniqueFileName gives a target path in the field's folder. The folder is
				// created first because HttpPostedFile.SaveAs does not create missing directories.
				Directory.CreateDirectory(upiFile.fullDirLocalPath);
				postFile.SaveAs(upiFile.fullLocalName);
				_fileID = FileDbUtils.Add(0, targetField, upiFile, fName, "");
			}
		}

	}

}
