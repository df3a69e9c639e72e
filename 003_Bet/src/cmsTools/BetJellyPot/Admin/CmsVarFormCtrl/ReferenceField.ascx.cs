/*
 * Renders one reference field of the variable edit form as a drop-down of the variables a
 * reference type points to, and checks that a required one was chosen. BindField fills the list
 * once per request from the field's source collection. It adds an empty "no value" entry only when
 * the field is optional or has nothing to offer. The Value setter then selects the stored
 * reference and falls back to that empty entry. Validate relies on the isRequired flag that
 * BindField stores.
 */
using Bet.AppBase.UI;
using GalviRen;
using Bet.JellyPot;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot.Admin {
  public class ReferenceField : System.Web.UI.UserControl, IVarFormField {
    protected Div divItem;
    protected Span lbFieldTitle;
    protected Span lbFieldDesc;
    protected JStringSelect selMain;
    protected Div divErr;
    protected Span lbErr;

    public string Value {
      get { return selMain.Value; }
      set {
        selMain.Value = value;
      // The select did not take the value, for example a stored id whose variable no longer
      // appears in the source collection, so the field is reset to empty. If the empty entry is
      // missing because a required field had items, it is inserted at the top and selected.
      if (selMain.Value != value) {
        selMain.Value = NullValue;
        if (selMain.Value != NullValue) {
          AddNullValue();
          selMain.Value = NullValue;
        }
      }
      }
    }

    protected string NullValue {
      get { return ""; }
    }

    protected void AddNullValue() {
      selMain.Items.Insert(0, new System.Web.UI.WebControls.ListItem(string.Format("-- {0} --", TextUtils.GetAdminText("Variables/NoValue")), NullValue));
    }

    /// <summary>
    /// A plain field set only by BindField, so Validate sees the right flag only in a request where
    /// BindField ran.
    /// </summary>
    protected bool isRequired;

    protected override void OnInit(System.EventArgs e) {
    }

    protected override void OnLoad(System.EventArgs e) {
      divErr.Visible = false;
    }

    protected override void OnPreRender(System.EventArgs e) {
    }

    public void BindField(
      JellyPot.CmsVarType vType, ReferenceType fType, JellyPot.Variable baseVar
    ) {
      lbFieldTitle.Text = fType.Title;
      lbFieldDesc.Text = fType.Desc;
      
      string itemFormat = SiteConfig.Current.GetNodeValue(
        "/Types/Type[@name=\"{0}\"]/Reference[@name=\"{1}\"]/@itemFormat", vType.name, fType.fieldName
      );

      isRequired = fType.isRequired;
      
      JellyPot.IPageableCol refs = fType.GetRefSourceCollection(JellyPot.Glob.Lang, baseVar);
      // A format from site config wins, and the collection's own format is only the fallback.
      if (itemFormat == "" && refs is JellyPot.Collection) {
        itemFormat = (refs as JellyPot.Collection).itemFormat;
      }

      foreach (JellyPot.Variable varInCol in refs) {
        // Indents by tree depth, so a variable at level 2 gets "----" before its title.
        string varTitle = Strings.Repeat("--", varInCol.treeInfo.level) + " " +
          JellyPot.VarUtils.ComboFormat(JellyPot.Glob.Lang, varInCol, itemFormat);
        selMain.AddItem(JellyPot.VarIdUtils.CodeInt(varInCol.id), varTitle);
      }

      // An empty list always gets the empty entry so the select has something to show.
      if (selMain.Items.Count == 0 || !isRequired) {
        AddNullValue();
      }

      // šířka

      string width = SiteConfig.Current.GetNodeValue(
        "/Types/Type[@name=\"{0}\"]/Reference[@name=\"{1}\"]/@width", vType.name, fType.fieldName
      );

      if (Strings.NotNullOrEmpty(width)) {
        // The width is copied as given, so the config value must carry its unit.
        selMain.style = "width: " + width;
      }
      
      // other

      selMain.ID = fType.fieldName;
    }

    public bool Validate(JellyPot.CmsFieldType fType) {
      bool isValid = true;

      // The Items.Count > 1 test lets a required field with no real options pass, because its list
      // then holds only the empty entry.
      if (isRequired && selMain.Value == NullValue && selMain.Items.Count > 1) {
        isValid = false;
        divErr.Visible = true;
        lbErr.Text = TextUtils.GetAdminText("Validations/EmptyReference");
      }

      CssUtils.ToggleClass(divItem, "error", !isValid);
      return isValid;
    }
  }
}
