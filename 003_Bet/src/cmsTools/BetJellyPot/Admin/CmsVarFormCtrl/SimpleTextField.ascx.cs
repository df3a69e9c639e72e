/*
 * Renders a single-line text field of the variable edit form and checks it. BindField sets the
 * title, the description, an optional width from site config and the input ID. Validate fails a
 * required field that holds only whitespace and shows the error box that OnLoad hides on each
 * request.
 */
using System;
using Bet.AppBase.UI;
using GalviRen;
using Bet.JellyPot;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot.Admin {
  public class SimpleTextField : System.Web.UI.UserControl, IVarFormField {
    protected Div divItem;
    protected Span lbFieldTitle;
    protected Span lbFieldDesc;
    protected Input txMain;
    protected Div divErr;
    protected Span lbErr;

    public string Value {
      get { return txMain.Value; }
      set { txMain.Value = value; }
    }
    
    protected override void OnInit(System.EventArgs e) {
    }
    
    protected override void OnLoad(System.EventArgs e) {
      divErr.Visible = false;
    }

    protected override void OnPreRender(System.EventArgs e) {
    }

    public void BindField(
      JellyPot.CmsVarType vType, SimpleTextType fType
    ) {
      lbFieldTitle.Text = fType.Title;
      lbFieldDesc.Text = fType.Desc;
    
    //šířka pole

    string fWidth = SiteConfig.Current.GetNodeValue(
      "/Types/Type[@name=\"{0}\"]/SimpleText[@name=\"{1}\"]/@width", vType.name, fType.fieldName
    );
    
    if (Strings.NotNullOrEmpty(fWidth)) {
      // The config value is used verbatim, so "300px" gives "width: 300px".
      txMain.style = String.Format("width: {0}", fWidth);
    }

      txMain.ID = fType.fieldName;
    }

    public bool Validate(CmsFieldType fType) {
      bool isValid = true;

      // Trim makes whitespace-only input count as empty.
      if (fType.isRequired && Value.Trim() == "") {
        isValid = false;
      }

      if (!isValid) {
        divErr.Visible = true;
        lbErr.Text = TextUtils.GetAdminText("Validations/Empty");
      }

      // The class is toggled both ways, so a field that passes on resubmit loses its error mark.
      CssUtils.ToggleClass(divItem, "error", !isValid);
      return isValid;
    }
  }
}
