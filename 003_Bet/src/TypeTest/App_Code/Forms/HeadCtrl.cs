/*
 * Shows the editor panel and the current login name in the admin header.
 */
using System;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin
{
  public class HeadCtrl : System.Web.UI.UserControl
  {
    protected Div divIsUser;
    protected Span lbUserName;

    protected override void OnLoad(EventArgs e)
    {
      divIsUser.Visible = Glob.User.rights.isEditor && LoginUtils.IsUsers();
      lbUserName.Text = Glob.User.loginName;
    }
  }
}
