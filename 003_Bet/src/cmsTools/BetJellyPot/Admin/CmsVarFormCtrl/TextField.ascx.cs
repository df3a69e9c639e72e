/*
 * Renders a multi-line text field of the variable edit form, whose content may be read as plain
 * text or as Rest markup, as set per field in site config. BindField sizes the textarea, works out
 * the interpretation, and shows the Rest help link only for full Rest. Validate collects the
 * required-value error and the Rest syntax errors into one list and shows all the messages
 * together.
 */
using System;
using Bet.AppBase.UI;
using GalviRen;
using Bet.JellyPot;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot.Admin {
  public class TextField : System.Web.UI.UserControl, IVarFormField {
    protected Div divItem;
    protected Span lbFieldTitle;
    protected Span lbFieldDesc;
    protected TextArea txMain;
    protected Div lbRestHelp;
    protected Div divErr;
    protected Span lbErr;

    public string Value {
      get { return txMain.Value; }
      set { txMain.Value = value; }
    }

    /// <summary>
    /// Set in BindField and read by Validate, so BindField must run first in the same request.
    /// </summary>
    protected TextInterpretation txtInterpret;

    protected override void OnInit(System.EventArgs e) {
    }
    
    protected override void OnLoad(System.EventArgs e) {
      divErr.Visible = false;
    }

    protected override void OnPreRender(System.EventArgs e) {
    }
    
    public void BindField(
      JellyPot.CmsVarType vType, TextType fType
    ) {
      lbFieldTitle.Text = fType.Title;
      lbFieldDesc.Text = fType.Desc;

      // The height comes from InputHeights for this type and field and is written in pixels.
      int height = InputHeights.GetHeight(vType.name, fType.fieldName);
      txMain.style = String.Format("height: {0}px", height);
      txMain.ID = fType.fieldName;

      txtInterpret = TextInterpretationUtils.GetInterpretation(
        SiteConfig.Current.GetNode("/Types/Type[@name=\"{0}\"]/Text[@name=\"{1}\"]", vType.name, fType.fieldName)
      );

      lbRestHelp.Visible = txtInterpret == TextInterpretation.Rest;
      // The help page name ends with the admin language, so it is "help/resten.aspx" when that
      // language is "en".
      lbRestHelp.onclick = String.Format("BetJs.Jelly.Admin.WOpenWindow('help/rest{0}.aspx', 'rest');", Glob.AdminLang);
    }

    public bool Validate(CmsFieldType fType) {
      ErrCol errs = new ErrCol();

      if (fType.isRequired && Value.Trim() == "") {
        errs.Add(TextUtils.GetAdminText("Validations/Empty"));
      }

      // Full Rest and inline Rest use different checkers, and any other interpretation gets no
      // syntax check.
      if (txtInterpret == TextInterpretation.Rest) {
        errs.Add(Rest.VerifyRest(Value));
      }
      else if (txtInterpret == TextInterpretation.InlineRest) {
        errs.Add(Rest.VerifySimpleRest(Value));
      }

      if (errs.isErrs) {
        divErr.Visible = true;
        // Each collected message goes on its own line.
        lbErr.Text = Strings.Join("<br />", errs.errMsgs);
      }

      CssUtils.ToggleClass(divItem, "error", errs.isErrs);
      return errs.isNoErrs;
    }
  }
}
