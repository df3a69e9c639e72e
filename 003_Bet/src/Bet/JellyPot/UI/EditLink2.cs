/*
 * Renders, for system administrators only, a link that opens the admin editor for a CMS variable
 * in a new window named after that variable. The variable is the enclosing container's own, a
 * relative path joined to it, or an absolute name given in var.
 */
using System;

using GalviRen;


namespace Bet.JellyPot.UI
{
  public class EditLink2 : BaseItem, IContainerable
  {
    protected string _var;
    protected string _baseText;
    public virtual string Text
    {
      get { return _baseText; }
      set { _baseText = value; }
    }

    public string var
    {
      get { return Conv.ToStringN(_var); }
      set { _var = value; }
    }
    public string Tag
    {
      get { return _tag; }
      set { _tag = value; }
    }

    protected override void SetContent()
    {
      // Non-admins get an invisible control, so nothing is rendered.
      if (!Glob.User.rights.isSysAdmin)
      {
        Visible = false;
        return;
      }

      Variable var = null;
      // An empty var uses the container's own variable; a leading dot joins var to that variable's
      // name.
      if (this.var == "")
      {
        var = ControlUtils.GetContainerVariable(this, NotFoundMode.ReturnNull);
      }
      else if (this.var.StartsWith("."))
      {
        var = ControlUtils.GetContainerVariable(this, NotFoundMode.ReturnNull);
        var = Variable.Get(PathUtils.JoinVF(var.name, this.var));
      }
      else
      {
        var = Variable.Get(this.var);
      }
      string adr = Glob.AppPath + Glob.AdminPath + "/main.aspx" + string.Format("?v={0}&l={1}", var.name, LangControlUtils.GetLang(this).name);
      // The window name is the variable name, so opening the same variable again reuses its
      // window.
      string s = string.Format("<a href=\"{0}\" onclick=\"window.open('{0}','{1}');return false;\">{2}</a>", adr, var.name, Text);
      _text = s;
    }
  }
}
