/*
 * Writes the formatted value of the required field attribute into _text, using the control's
 * language and the optional format. A format error is rethrown with the field name and the
 * container added.
 */
using System.Web.UI;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.UI {
public class Item : BaseItem, IContainerable {

	public virtual string text {
		get {return _text; }
		set { _isBinded = true; _text = value; }
	}

	public string tag { get { return _tag; } set { _tag = value; } }
	public string field { get; set; }
	public bool always { get; set; } // bude se zobrazovat vždy, i když bude prázdný
	public string format { get; set; }
	
	protected override void SetContent() {
		// pokud není uvedeno
		if(Strings.IsNullOrEmpty(field))
			throw new CmsException("Control Item must have specified attribute *field*. ({0})", ControlUtils.AspContainer(this));

		// zjištění hodnoty z kontextu
		IField f = null;
		
		// zjištění pole
		f = ControlUtils.GetField(this, field);
		
		try {
			_text = f.FormatedValue(LangControlUtils.GetLang(this), format);
		} catch (CmsFormatException ex) {
			throw new CmsFormatException(ex, "{0} (Item field=\"{2}\" in {1})", ex.Message, ControlUtils.AspContainer(this), field);
		}
		
		// With always set, a null or empty value becomes &nbsp; so the element still has content.
		if(always) {
			if(_text == null || _text == "")
				_text = "&nbsp;";
		}
	}
}
}
