/*
 * Renders a field for picking user groups from one named group set and turns the picked names into
 * a single string. BindField fills the picker with the set's groups by name and title. Values
 * loads a selection, and Value returns it encoded with UserGroupsType.Encode. Validate accepts any
 * selection, including none.
 */
using System;
using Bet.AppBase.UI;
using GalviRen;
using Bet.JellyPot;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot.Admin {
  public class UserGroupsField : System.Web.UI.UserControl, IVarFormField {
    protected Div divItem;
    protected Span lbFieldTitle;
    protected Span lbFieldDesc;
    protected DragRefColPicker selMain;

    public string[] Values {
      set { selMain.SelectedItems = value; }
    }

    public string Value {
      get { return UserGroupsType.Encode(selMain.SelectedItems); }
    }

    protected string NullValue {
      get { return Conv.ToStringN(ViewState["nullValue"]); }
      set { ViewState["nullValue"] = value; }
    }

    protected override void OnInit(System.EventArgs e) {
    }

    protected override void OnLoad(System.EventArgs e) {
    }

    protected override void OnPreRender(System.EventArgs e) {
    }

    public void BindField(
      JellyPot.CmsVarType vType, UserGroupsType fType
    ) {
      lbFieldTitle.Text = fType.Title;
      lbFieldDesc.Text = fType.Desc;
      
      UserGroup[] setMembers = UserGroup.GetUserGroupSet(fType.setName);

      foreach (UserGroup grp in setMembers) {
        // Each group's name is the stored key and its title is the visible text.
        selMain.AddItem(grp.name, grp.title);
      }

      selMain.ID = fType.fieldName;
      // Gives the picker a key made of the type name, a dot and the field name.
      selMain.typeAndFieldName = String.Format("{0}.{1}", vType.name, fType.fieldName);
    }

    public bool Validate(CmsFieldType fType) {
      bool isValid = true;

      return isValid;
    }
  }
}
