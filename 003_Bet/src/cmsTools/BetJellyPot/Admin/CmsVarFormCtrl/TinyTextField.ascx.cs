/*
 * Renders a rich-text field that the Tiny editor script edits in the browser. BindField sizes the
 * textarea and registers the editor library, using the debug build of its main script in debug run
 * mode. It also registers the helper library and the field's editor config. Only when jednou is
 * true does it emit the call that starts the editor on this field. Validate only checks that a
 * required field is not blank.
 */
using System;
using Bet.AppBase.UI;
using GalviRen;
using Bet.JellyPot;
using Bet.JellyPot.CmsFieldTypes;
using static Bet.JellyPot.Admin.JsJellyLib;

namespace Bet.JellyPot.Admin {
  public class TinyTextField : System.Web.UI.UserControl, IVarFormField {
    protected Div divItem;
    protected Span lbFieldTitle;
    protected Span lbFieldDesc;
    protected TextArea txMain;
    protected Div divErr;
    protected Span lbErr;

    public string Value {
      get { return txMain.Value; }
      set { txMain.Value = value; }
    }
    
    protected override void OnLoad(System.EventArgs e) {
      divErr.Visible = false;
    }
    
    public void BindField(JellyPot.CmsVarType vType, TinyTextType fType, bool jednou) {
      lbFieldTitle.Text = fType.Title;
      lbFieldDesc.Text = fType.Desc;

      int height = InputHeights.GetHeight(vType.name, fType.fieldName);
      txMain.style = String.Format("height: {0}px", height);

      txMain.ID = fType.fieldName;
      // The ID set just above equals the field name passed to the Ini call below.
      txMain.writeID = true;
      
      JsSimpleLibrary tiny;
      if (Glob.runMode == RunMode.Debug) {
        // The debug main script is loaded only in debug run mode, and the regular one in every
        // other mode.
        tiny = new JsSimpleLibrary(Glob.AppPath + Tiny.TinyDir, Tiny.MainJsFile_Debug);
      }
      else {
        tiny = new JsSimpleLibrary(Glob.AppPath + Tiny.TinyDir, Tiny.MainJsFile);
      }
      tiny.alterVerse = false;
      tiny.Register();

      TinyLib.Register();

      // The editor config is looked up by the field's own type name and field name.
      TinyConfig conf = TinyConfig.GetForField(fType.varTypeName, fType.fieldName);
      conf.RegisterJs();

      string lang = "cs";
      // Any admin language other than "en" falls back to "cs".
      if (Glob.AdminLang == "en") lang = "en";

      // When jednou is false, the scripts are still registered but no Ini call is emitted here.
      if (jednou) {
        JsUtils.RegisterJs("BetJs.Jelly.Tiny.Ini('{0}', {1}, {2}, '{3}');",
          fType.fieldName, conf.cssFileJs, conf.configJs, lang
        );
      }
    }

    public bool Validate(CmsFieldType fType) {
      bool isValid = true;

      // Whitespace-only text counts as empty.
      if (fType.isRequired && Value.Trim() == "") {
        isValid = false;
      }

      if (!isValid) {
        divErr.Visible = true;
        lbErr.Text = TextUtils.GetAdminText("Validations/Empty");
      }

      CssUtils.ToggleClass(divItem, "error", !isValid);
      return isValid;
    }
  }
}
