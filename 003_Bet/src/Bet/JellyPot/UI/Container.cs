/*
 * Binds a control subtree to one CMS variable, which children read as the DataItem. The variable
 * is resolved lazily on first access. A source is either an absolute name or a dot-prefixed suffix
 * applied to the enclosing container's variable; without a source, ContainerUtils resolves it from
 * expect. OnInit checks that exactly one of source and expect is given, that every expect name is
 * known, and that applySecurity appears only with .prev or .next. With applySecurity, the relative
 * source is applied again until every parent security control allows the variable or an empty
 * variable is reached.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Bet.AppBase.UI;
using Bet.JellyPot.UI;
using GalviRen;


namespace Bet.JellyPot.UI
{
  public class Container : BaseContainerable, INamingContainer, IContainer, IDataContainer
  {
    public ContainerSource bindTo { get; set; }
    public string expect { get; set; }
    public string source { get; set; }
    public string tag
    {
      get { return _tag; }
      set { _tag = value; }
    }
    public bool applySecurity { get; set; }

    /// <summary>
    /// Cached variable; stays null until ContainerVariable or SetContainerVariable fills it.
    /// </summary>
    public Variable _var;

    public Variable ContainerVariable
    {
      get
      {
        if (_var == null)
          SetVariable();
        return _var;
      }
    }

    public void SetContainerVariable(Variable v)
    {
      _var = v;
      // Keeps expect equal to the assigned variable's name.
      expect = v.name;
    }

    public object DataItem
    {
      get { return ContainerVariable; }
    }
    /// <summary>
    /// A container holds a single item, so its index is always 0 and its type is always Item.
    /// </summary>
    public int ItemIndex
    {
      get { return 0; }
    }
    public ListItemType ItemType
    {
      get { return ListItemType.Item; }
    }

    protected void SetVariable()
    {
      // source takes priority over expect.
      if (source != null)
      {
        SetVariableBySource();
        return;
      }

      _var = ContainerUtils.SetVariable(this);
    }

    protected void SetVariableBySource()
    {
      // A leading dot means relative: the suffix is appended to the name of the nearest
      // container's variable, for example .next appended to that variable's name.
      if (source.StartsWith("."))
      {
        // ThrowException mode makes a missing parent container an error instead of a null
        // variable.
        Variable sourceVar = ControlUtils.GetContainerVariable(this, NotFoundMode.ThrowException);
        Variable var = null;
        try
        {
          var = JellyPot.Variable.Get(sourceVar.name + source);
        }
        catch (CmsVariableNameException)
        {
          throw new CmsArgumentException(
            "Container with relative source specified reffers to not existing variable {1} ({0}).",
            ControlUtils.AspContainer(this), sourceVar.name + source);
        }
        if (applySecurity)
        {
          Language lang = LangControlUtils.GetLang(this);
          Control[] controls = SecureControlUtils.GetParentSecureControls(this);

          bool found = false;
          // Each pass checks every parent secure control. If any of them rejects the current
          // variable, the suffix is applied to it again. The loop stops at the first allowed
          // variable or at an empty one, and that variable is kept.
          while (!found)
          {
            bool allFine = true;
            foreach (Control c in controls)
            {
              bool ok = true;
              if (c is ISecureControl)
                ok = SecureControlUtils.VyhodnotPrava(lang, (ISecureControl)c, var);
              else if (c is ISecureItemsControl)
              {
                ISecureItemsControl ctr = (ISecureItemsControl)c;
                ok = SecureUtils.VyhodnotPrava(lang, ctr.itemsVisibleFor, ctr.itemsHiddenFor, var);
              }
              if (!ok)
              {
                allFine = false;
                break;
              }
            }
            if (allFine)
            {
              found = true;
              continue;
            }

            var = JellyPot.Variable.Get(var.name + source);
            if (var.isEmptyVariable)
              found = true;
          }
        }
        _var = var;
      }
      else
      {
        _var = JellyPot.Variable.Get(source);
      }
    }

    public Container()
      : base()
    {
      _tag = "";
      EnableViewState = true;
    }

    protected override void OnInit(EventArgs e)
    {
      TestDefaultNames();
      TestSecurityAttribute();
      base.OnInit(e);
    }

    protected void TestDefaultNames()
    {
      // source and expect exclude each other, and one of them is required.
      if (source != null && expect != null)
        throw new CmsException("Control Container nemůže mít současně určen atribut source a expect. ({0})", ControlUtils.AspContainer(this));

      if (source != null)
        return;
      if (expect == null)
        throw new CmsException("Control Container musí mít určen atribut expect nebo source. ({0})", ControlUtils.AspContainer(this));

      // expect may list several comma-separated names, and each must match a known default
      // variable.
      string[] names = Strings.SplitAndTrim(expect, ",");
      foreach (string name in names)
      {
        bool valid = CheckOneDefaultName(name);
        if (!valid)
          throw new CmsException("Control Container: jméno proměnné *{0}* uvedené v atributu *expect* neodpovídá jménu žádné z proměnných. ({1})",
                                 name, ControlUtils.AspContainer(this));
      }
    }

    protected bool CheckOneDefaultName(string name)
    {
      Variable defVar = null;
      try
      {
        // A name error is turned into false, so TestDefaultNames can report it together with the
        // control's location.
        defVar = Variable.GetEmptyDefault(name);
      }
      catch (CmsVariableNameException)
      {
      }

      return defVar != null;
    }

    protected void TestSecurityAttribute()
    {
      // applySecurity is allowed only when source is exactly .prev or .next.
      if (applySecurity && (source != ".prev" && source != ".next"))
        throw new CmsException("Control Container: atribut *applySecurity* lze použít jen v kombinaci s atributem *source=\".prev\"* nebo *source=\".next\"* ({0})",
                               ControlUtils.AspContainer(this));
    }

    protected override void SetContent()
    {
    }
  }
}
