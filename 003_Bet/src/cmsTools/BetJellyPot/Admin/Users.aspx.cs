using System;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin {
  /// <summary> Seznam uživatelů (users.aspx): sem vede menu administrace a sem se vrací UserEdit.</summary>
  public class Users: System.Web.UI.Page {
    protected SimpleRepeater rpUsers;

    protected override void OnLoad(System.EventArgs e) {
      PageUtils.Expires();

      if (!Glob.User.rights.isAdmin) SecureUtils.DenyAdmin();

      rpUsers.DataSource = UserInfoCol.GetAll(Conv.ToBool(RuntimeConfig.Current.GetNodeValue("/Settings/Users/@omitGuests"), false));
      rpUsers.DataBind();
    }
  }
}
