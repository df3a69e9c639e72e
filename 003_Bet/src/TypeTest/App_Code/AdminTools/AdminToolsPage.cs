/*
 * Admin page, open only to system administrators, that runs four maintenance actions: validating
 * text files, validating admin text files, resaving sitemap variables and clearing the cache.
 * OnInit wires each button to its handler. OnLoad runs on every request, postbacks included, and
 * resets panels and result labels. The clicked button's handler runs after OnLoad and fills in
 * only its own result. SetErrCssClass and SetDesc are helpers for formatting log items and
 * description text.
 */
using System;

using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot.Admin
{
  public class AdminToolsPage : System.Web.UI.Page
  {
    protected Div divNoLangs;
    protected Div divLangs;

    protected System.Web.UI.WebControls.Button btTxtCheck;
    protected SimpleRepeater rpLog;
    protected Span lbTxtCheckDetails;

    protected Div divAdminLangs;
    protected System.Web.UI.WebControls.Button btTxtAdminCheck;
    protected Span lbTxtAdminCheckDetails;
    protected SimpleRepeater rpAdminLog;

    protected System.Web.UI.WebControls.Button btResave;
    protected Span lbResaveResult;

    protected System.Web.UI.WebControls.Button btCacheClear;
    protected Span lbCacheClearResult;

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);

      btTxtCheck.Click += new EventHandler(btTxtCheck_Click);
      btTxtAdminCheck.Click += new EventHandler(btTxtAdminCheck_Click);
      btResave.Click += new EventHandler(btResave_Click);
      btCacheClear.Click += new EventHandler(btCacheClear_Click);
    }

    protected override void OnLoad(EventArgs e)
    {
      PageUtils.Expires();
      // A long timeout keeps slow file checks or a full variable resave from being cut off
      // mid-run.
      this.Context.Server.ScriptTimeout = 900;    // 15 minut
      // The rights check runs before any controls are touched, so denied users get no page state.
      if (!Glob.User.rights.isSysAdmin)
        SecureUtils.DenyAdmin();

      // A default language equal to Language.Empty means no language is configured, so the
      // no-languages panel replaces the language tools.
      if (LangUtils.DefaultLang == Language.Empty)
      {
        divLangs.Visible = false;
        divNoLangs.Visible = true;
      }
      else
      {
        divLangs.Visible = true;
        divNoLangs.Visible = false;
      }
      // These resets run before any click handler on a postback, so results from earlier requests
      // are cleared.
      lbTxtCheckDetails.Visible = false;
      rpLog.Visible = false;
      lbResaveResult.Text = "";
      lbCacheClearResult.Text = "";

      divAdminLangs.Visible = false;
    }

    void btTxtCheck_Click(object sender, EventArgs e)
    {
      // An empty collection counts as success; otherwise each error becomes a repeater row instead
      // of the OK label.
      ErrCol ec = TextFileValidation.CheckTextFiles();

      //....vyhodnoceni
      if (ec.Count == 0)
      {
        lbTxtCheckDetails.Visible = true;
        lbTxtCheckDetails.Text = TextUtils.GetAdminText("/AdminTools/TextFiles/CheckOk");
        CssUtils.AddClass(lbTxtCheckDetails, "resultOk");
        rpLog.Visible = false;
      }
      else
      {
        lbTxtCheckDetails.Visible = false;
        rpLog.Visible = true;
        rpLog.DataSource = ec;
        rpLog.DataBind();
      }
    }

    void btTxtAdminCheck_Click(object sender, EventArgs e)
    {
      ErrCol ec = TextFileValidation.CheckAdminTextFiles();

      //....vyhodnoceni
      if (ec.Count == 0)
      {
        lbTxtAdminCheckDetails.Visible = true;
        lbTxtAdminCheckDetails.Text = TextUtils.GetAdminText("/AdminTools/TextFiles/CheckAdminOk");
        CssUtils.AddClass(lbTxtAdminCheckDetails, "resultOk");
        rpAdminLog.Visible = false;
      }
      else
      {
        lbTxtAdminCheckDetails.Visible = false;
        rpAdminLog.Visible = true;
        rpAdminLog.DataSource = ec;
        rpAdminLog.DataBind();
      }
    }

    void btResave_Click(object sender, EventArgs e)
    {
      // Visits every variable, but the callback resaves only sitemap variables.
      MultipleUtils.ActionOnAllVariables(PreulozPromennou);;
      lbResaveResult.Text = TextUtils.GetAdminText("Misc/DoneOk");
      CssUtils.AddClass(lbResaveResult, "resultOk");
    }


    protected void PreulozPromennou(Variable v, MultipleUtils.VariableType vType)
    {
      // Variables of any other type are skipped.
      if (vType == MultipleUtils.VariableType.Sitemap)
        v.Resave();
    }


    void btCacheClear_Click(object sender, EventArgs e)
    {
      CacheUtils.ClearCache();
      lbCacheClearResult.Text = TextUtils.GetAdminText("Misc/DoneOk");
      CssUtils.AddClass(lbCacheClearResult, "resultOk");
    }


    /// <summary>
    /// An Error item gets the "err" class and a Warning item gets "wrn"; any other type gets no
    /// class. Every branch clears Text, sets a localized title and sets Allways.
    /// </summary>
    protected void SetErrCssClass(ErrMsg errMsg, RpItem c)
    {
      if (errMsg.errType == ErrType.Error)
      {
        CssUtils.AddClass(c, "err");
        c.title = TextUtils.GetAdminText("/Misc/Log/Err");
        c.Text = "";
      }
      else if (errMsg.errType == ErrType.Warning)
      {
        CssUtils.AddClass(c, "wrn");
        c.title = TextUtils.GetAdminText("/Misc/Log/Wrn");
        c.Text = "";
      }
      else
      {
        c.title = TextUtils.GetAdminText("/Misc/Log/Else");
        c.Text = "";
      }
      c.Allways = true;
    }


    protected string SetDesc(string t)
    {
      // The default language name plus ".config" fills {0} in t; for example, a name "en" gives
      // "en.config".
      t = string.Format(t, LangUtils.DefaultLang.name + ".config");
      return t;
    }

  }

}
