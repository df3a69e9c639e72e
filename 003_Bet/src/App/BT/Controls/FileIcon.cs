/*
 * Shows an icon image for the file stored in the field named by Field. The file's extension is
 * looked up in the icon set named by Set, and the icon's path, size and alt text become img
 * attributes. With no file, the control is hidden.
 */
using System;
using System.Web.UI;
using Bet.AppBase;

namespace Bet.JellyPot.UI {
public class FileIcon : BaseContainerable, IContainerable {

	public string Field { get; set; }
	public string Set { get; set; }
	
	protected virtual string GetFileExt() {
		if(Field == null || Field == "")
			throw new CmsArgumentException("Control FileIcon nemá určeno pole Field (FileIcon in {0})", ControlUtils.AspContainer(this));
		IField f = ControlUtils.GetField(this, Field);

		Language lang = LangControlUtils.GetLang(this);
	
		FileInfo fi = FileInfo.Get(lang, f);
		if(fi == null) {
			Visible = false;
			return null;
		}

		return fi.ext;
	}

	protected virtual FileIconInfo GetFileIcon(string fileExt) {
		FileIconSet fis = FileIconSet.Get(Set);
		// Develop mode throws on an unknown set name, while Release records the error and falls
		// back to the default set.
		if(fis == null && Glob.runMode == RunMode.Develop)
			throw new CmsArgumentException("FileIconSet s nazvem *{0}* nebyl v konfiguračním souboru nalezen. (control FileIcon in {1})", Set, ControlUtils.AspContainer(this));
		if(fis == null && Glob.runMode == RunMode.Release) {
			string msg = String.Format("FileIconSet s nazvem *{0}* nebyl v konfiguračním souboru nalezen. (control FileIcon in {1})", Set, ControlUtils.AspContainer(this));
			var err = new AppBase.ErrorStruct(GalviRen.ErrType.Check, "Chybný název sady ikon", msg);
			ErrorUtils.EvidujChybu(err);
			fis = FileIconSet.GetDefault();
		}

		if(fis == null)
			return null;

		FileIconInfo fi = FileIconInfo.Get(fileExt, fis);
		return fi;
	}

	protected override void SetContent() {
		string f_ext = GetFileExt();
		if(f_ext == null) {
			Visible = false;
			return;
		}
		
		FileIconInfo fi = GetFileIcon(f_ext);
		// With no icon for the extension, no tag or attributes are set, and Visible is left
		// unchanged.
		if(fi == null)
			return;

	
		_tag = "img";
		_selfClosing = true;
		
		setAtt("src", fi.path);
		setAtt("width", fi.width.ToString());
		setAtt("height", fi.height.ToString());
		setAttEvenEmpty("alt", fi.alt);
	}
}
}
