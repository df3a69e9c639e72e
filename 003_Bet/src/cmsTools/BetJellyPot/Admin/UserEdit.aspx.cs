/*
 * Admin page that creates a user (id 0 in the query string) or edits one, including rights,
 * access, groups and, for new users, the password. OnLoad turns away non-admins. On first load it
 * fills the form and decides which checkboxes the current admin may change. userID and the access
 * at load time are kept in ViewState for the postback. Saving runs IsFormValid, derives the
 * rights, adds or edits the user and redirects to the user list, as delete and cancel also do.
 * While no users exist yet, the new user is given full rights and is logged in on save.
 */
using System;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin {
  public class UserEdit: System.Web.UI.Page {
    protected Div divLoginName;
    protected Input txLoginName;
    protected Div divErrLoginName;
    protected Span lbErrLoginName;
    protected Div divEditor;
    protected Check chAccess;
    protected Check chIsEditor;
    protected Check chIsAdmin;
    protected Div divSysAdmin;
    protected Check chIsSysAdmin;
    protected Div divPwd1;
    protected Input txPwd1;
    protected Div divErrPwd1;
    protected Span lbErrPwd1;
    protected Div divPwd2;
    protected Input txPwd2;
    protected Div divErrPwd2;
    protected Span lbErrPwd2;
    protected Div divGroups;
    protected DragRefColPicker selGroups;
    protected AdminButton btCancel;
    protected AdminButton btDelete;
    protected AdminButton btSave;

    /// <summary>
    /// 0 means create mode. ViewState keeps the value across postbacks, so the query string is read
    /// only on first load.
    /// </summary>
    protected int userID {
      get { return Conv.ToInt(ViewState["userID"]); }
      set { ViewState["userID"] = value; }
    }

    /// <summary>
    /// Stored so that save can tell a pending request from a block when access is unchecked.
    /// </summary>
    protected UserAccess oldAccess {
      get { return (UserAccess)ViewState["oldAccess"]; }
      set { ViewState["oldAccess"] = value; }
    }
    
    /// <summary>
    /// Read from runtime config on every access, with false as the default.
    /// </summary>
    protected bool requireLoginAsEmail {
      get { return Conv.ToBool(RuntimeConfig.Current.GetNodeValue("/Settings/Users/@requireLoginAsEmail"), false); }
    }

    protected bool omitGuests {
      get { return Conv.ToBool(RuntimeConfig.Current.GetNodeValue("/Settings/Users/@omitGuests"), false); }
    }

    /// <summary>
    /// Comma-separated group names, each trimmed, used to preselect groups for a new user.
    /// </summary>
    protected string[] defaultGroups {
      get {
        string str = Conv.ToString(RuntimeConfig.Current.GetNodeValue("/Settings/Users/@defaultGroups"), "");
        return Strings.SplitAndTrim(str, ",");
      }
    }

    protected override void OnInit(System.EventArgs e) {
      base.OnInit(e);
      btCancel.Click += new System.EventHandler(btCancel_Click);
      btDelete.Click += new System.EventHandler(btDelete_Click);
      btSave.Click += new System.EventHandler(btSave_Click);
    }

    protected override void OnLoad(System.EventArgs e) {      
      PageUtils.Expires();

      // Checked on every request, postbacks included.
      if (!Glob.User.rights.isAdmin) SecureUtils.DenyAdmin(); // neadminy sem nechceme

      if (!Page.IsPostBack) {
        userID = Conv.ToInt(Page.Request.QueryString["id"]);

        UserGroup[] allGroups = UserGroup.GetUserGroups();
        // The group picker is hidden when no groups are defined.
        if (allGroups.Length > 0) {
          divGroups.Visible = true;
          selGroups.DataValueField = "name";
          selGroups.DataTextField = "title";
          selGroups.DataSource = allGroups;
          selGroups.DataBind();
        }
        else {
          divGroups.Visible = false;
        }
        
        if (userID == 0) {
          txLoginName.Value = "";
          // While no users exist, the rights boxes are checked and locked: IsUsers false gives
          // sysadmin, admin and editor checked and disabled, so the first account can administer.
          chIsSysAdmin.Enabled = LoginUtils.IsUsers();
          chIsSysAdmin.Value = !LoginUtils.IsUsers();
          chIsAdmin.Enabled = LoginUtils.IsUsers();
          chIsAdmin.Value = !LoginUtils.IsUsers();
          // With omitGuests on, the editor box is checked and locked.
          chIsEditor.Enabled = LoginUtils.IsUsers() && !omitGuests;
          chIsEditor.Value = !LoginUtils.IsUsers() || omitGuests;
          chAccess.Enabled = LoginUtils.IsUsers();
          chAccess.Value = true;
          oldAccess = UserAccess.Allowed;
          selGroups.SelectedItems = defaultGroups;
          txPwd1.Value = "";
          txPwd2.Value = "";
          divPwd1.Visible = true;
          divPwd2.Visible = true;
          btDelete.Visible = false;
        }
        else {
          UserInfo user = UserInfo.Get(userID);
          txLoginName.Value = user.loginName;
          chIsEditor.Value = user.rights.isEditor;
          chIsAdmin.Value = user.rights.isAdmin;
          chIsSysAdmin.Value = user.rights.isSysAdmin;
          chAccess.Value = (user.access == UserAccess.Allowed);
          oldAccess = user.access;
          divPwd1.Visible = false;
          divPwd2.Visible = false;
          selGroups.SelectedItems = user.GetGroups();

          chIsEditor.Enabled = !omitGuests;
          // An admin cannot change their own admin, sysadmin or access flags, nor delete
          // themselves.
          chIsAdmin.Enabled = (Glob.User.userID != userID);
          chIsSysAdmin.Enabled = (Glob.User.userID != userID);
          chAccess.Enabled = (Glob.User.userID != userID);
          btDelete.Visible = (Glob.User.userID != userID);
        }

        // The sysadmin box is shown only while no users exist or to a sysadmin.
        divSysAdmin.Visible = !LoginUtils.IsUsers() || Glob.User.rights.isSysAdmin;
        divEditor.Visible = true;
      }

      // Error boxes are hidden on each request, and IsFormValid reveals the failing ones.
      divErrLoginName.Visible = false;
      divErrPwd1.Visible = false;
      divErrPwd2.Visible = false;

      JsUtils.RegisterJsVariableOnce("msgDeleteConfirm", TextUtils.GetAdminText("UM/RemoveUserConfirm"));
    }

    protected override void OnPreRender(System.EventArgs e) {
      // Passwords are blanked before rendering so they are not written back into the page.
      txPwd1.Value = "";
      txPwd2.Value = "";
    }

    protected bool IsFormValid() {
      bool isValid = true;

      //login name

      string loginName = txLoginName.Value.Trim();

      bool nameValid = true;
      string msgInvaliLoginName = null;

      // The name checks run in order and only the first failing one sets the message. The database
      // lookup runs only when the earlier checks pass.
      if (loginName == "") {
        nameValid = false;
        msgInvaliLoginName = TextUtils.GetAdminText("UM/Err/EmptyLogin");
      }
      else if (requireLoginAsEmail && !Strings.IsEmail(loginName)) {
        nameValid = false;
        msgInvaliLoginName = TextUtils.GetAdminText("UM/Err/NoEmailLogin");
      }
      else if (loginName.Length > 100) {
        nameValid = false;
        msgInvaliLoginName = TextUtils.GetAdminText("UM/Err/LongLogin");
      }
      else {
        if (!UserDbUtils.VerifyLoginName(userID, txLoginName.Value)) {
          nameValid = false;
          msgInvaliLoginName = TextUtils.GetAdminText("UM/Err/DuplicatedLogin");
        }
      }

      // All fields are checked even after a failure, so each field gets its own mark.
      isValid &= nameValid;
      JellyPot.UI.ControlUtils.MarkAsValid(txLoginName, nameValid);
      CssUtils.ToggleClass(divLoginName, "error", !nameValid);
      divErrLoginName.Visible = !nameValid;
      lbErrLoginName.Text = msgInvaliLoginName;
      
      // heslo

      if (userID == 0) {
        // Passwords are checked only for a new user, since editing shows no password boxes.
        bool pwd = true;
        string msgInvaliePwd1 = null;

        string loginPwd1 = txPwd1.Value;
        // The minimum is 3 characters, so "ab" fails.
        if (loginPwd1.Length < 3) {
          pwd = false;
          msgInvaliePwd1 = TextUtils.GetAdminText("UM/Err/ShortPwd");
        }

        isValid &= pwd;
        JellyPot.UI.ControlUtils.MarkAsValid(txPwd1, pwd);
        CssUtils.ToggleClass(divPwd1, "error", !pwd);
        divErrPwd1.Visible = !pwd;
        lbErrPwd1.Text = msgInvaliePwd1;

        pwd = true;
        string msgInvaliePwd2 = null;

        // Compares the trimmed first password with the second as typed.
        if (txPwd1.Value.Trim() != txPwd2.Value) {
          pwd = false;
          msgInvaliePwd2 = TextUtils.GetAdminText("UM/Err/NoMatchPwd");
        }

        isValid &= pwd;
        JellyPot.UI.ControlUtils.MarkAsValid(txPwd2, pwd);
        CssUtils.ToggleClass(divPwd2, "error", !pwd);
        divErrPwd2.Visible = !pwd;
        lbErrPwd2.Text = msgInvaliePwd2;
      }

      if (!isValid) {
        // One general message box is shown on top of the per-field marks.
        MessageBox.Show(MessageBox.MsgType.Err, "MessageBox/ValidationErr");
      }

      return isValid;
    }

    private void btSave_Click(object sender, System.EventArgs e) {
      if (!IsFormValid()) {
        return;
      }
      
      // Uses the same rule as the sysadmin box visibility. Otherwise the stored flag is kept,
      // which is false for a new user.
      bool sysAdminEditable = !LoginUtils.IsUsers() || Glob.User.rights.isSysAdmin;
      Rights editedRights = Rights.None;
      if (sysAdminEditable) {
        editedRights.isSysAdmin = chIsSysAdmin.Value;
      }
      else {
        editedRights.isSysAdmin = userID != 0 && UserInfo.Get(userID).rights.isSysAdmin;
      }
      // Rights cascade: sysadmin implies admin, which implies editor, so checking only sysadmin
      // gives all three.
      editedRights.isAdmin = chIsAdmin.Value || editedRights.isSysAdmin;
      editedRights.isEditor = chIsEditor.Value || editedRights.isAdmin;

      if (userID == 0) {
        // Read before AddUser, because afterwards a user exists.
        bool hadUsers = LoginUtils.IsUsers();
        UserAccess access = chAccess.Value ? UserAccess.Allowed : UserAccess.Blocked;
        int newUserID = UserDbUtils.AddUser(txLoginName.Value, txPwd1.Value, access, editedRights, selGroups.SelectedItems);
        if (!hadUsers) {
          // The first user is logged in right away with the trimmed name and the typed password,
          // and gets the main admin preferences stored for user 0.
          LoginUtils.Login(txLoginName.Value.Trim(), txPwd1.Value);
          LoginUtils.IsUsers(true);
          UserPrefs.ForUser(newUserID).mainAdmin.CopyFrom(UserPrefs.ForUser(0).mainAdmin);
        }
      }
      else {
        UserAccess access;
        // An unchecked box keeps a pending request as Request instead of turning it into Blocked.
        // A checked box always allows access.
        if (chAccess.Value == false) {
          if (oldAccess == UserAccess.Request) {
            access = UserAccess.Request;
          }
          else {
            access = UserAccess.Blocked;
          }
        }
        else {
          access = UserAccess.Allowed;
        }
        UserDbUtils.EditUser(userID, txLoginName.Value, access, editedRights, selGroups.SelectedItems);
      }

      // The redirect keeps the current language in the user list URL.
      RedirectUtils.Redirect(String.Format("users.aspx?l={0}", Glob.Lang.name));
    }

    private void btDelete_Click(object sender, System.EventArgs e) {
      // The delete button is hidden for the admin's own account, and the confirmation text is
      // registered as msgDeleteConfirm in OnLoad.
      UserDbUtils.DeleteUser(userID);
      RedirectUtils.Redirect(String.Format("users.aspx?l={0}", Glob.Lang.name));
    }

    private void btCancel_Click(object sender, System.EventArgs e) {
      RedirectUtils.Redirect(String.Format("users.aspx?l={0}", Glob.Lang.name));
    }
  }
}
