/*
 * Builds the data source for simple repeaters. A set sourceMethod takes priority and calls a
 * method by name, passing the current data item and the control. Otherwise an assigned DataSource
 * is used, or a collection is loaded, restricted to one container when a positive container id is
 * found. The collection is then filtered by visibility rules, copied, sorted for the control's
 * language and order, and passed to the pager with count.
 */
using System;
using System.Linq;
using System.Web.UI;

using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;


namespace Bet.JellyPot.UI
{
  public abstract class BaseSimpleRepeater : BaseRepeater, IContainerable, ISimpleBindableRepeater, ISecureItemsControl
  {
    public int count { get; set; }
    public string restrictField { get; set; }
    public string restrictContainer { get; set; }
    public string itemsVisibleFor { get; set; }
    public string itemsHiddenFor { get; set; }
    public string sourceMethod { get; set; }

    public override Object PopulateDataSource()
    {
      if (sourceMethod != null)
        return MethodDataBind();

      IPageableCol col = (IPageableCol)DataSource;
      if (col == null)
      {
        // A result of zero or less means no restriction, and the source is loaded without
        // container ids.
        int containerId = GetRestrictValue(restrictField, restrictContainer);
        if (containerId > 0)
          col = GetSource(restrictField, new int[] { containerId });
        else
          col = GetSource(restrictField, null);
      }

      if (col != null)
      {
        // Security filtering applies only when at least one of the two rule strings is non-empty.
        if ((itemsVisibleFor != null && itemsVisibleFor != "") || (itemsHiddenFor != null && itemsHiddenFor != ""))
        {
          Language lang = LangControlUtils.GetLangForControl(this);
          col = col.ApplySecurityPC(lang, itemsVisibleFor, itemsHiddenFor);
        }

        col = col.GetRangePC(0, col.Count); // třídí se kopie: kolekci sdílí datová cache
        col.SortPC(LangControlUtils.GetLangForControl(this), _order);
        col = ApplyPager(col, count);
      }
      return col;
    }

    public virtual Object MethodDataBind()
    {
      if (sourceMethod == null)
        return null;

      object d = null;
      object dataItem = null;
      IDataContainer dataC = Bet.AppBase.UI.ControlUtils.DataContainer(this);
      if (dataC != null)
        dataItem = dataC.DataItem;

      // A colon in sourceMethod sends the call through InvokeAssemblyMethod; other names are
      // resolved by Intro relative to the ASP container.
      if (sourceMethod.Contains(":"))
      {
        try
        {
          d = AppBaseUtils.InvokeAssemblyMethod(sourceMethod, new object[] { dataItem, this });
        }
        catch (ArgumentException x)
        {
          // Only ArgumentException is rewrapped with the control's location; other exceptions pass
          // through unchanged.
          throw new IntroException("Metoda definovana v atributu sourceMethod controlu SimpleRepeater zpusobila vyjimku: {0} ({1})",
                                   x.Message, ControlUtils.AspContainer(this));
        }
      }
      else
      {
        try
        {
          if (sourceMethod != null)
            d = Intro.MethodObject(sourceMethod, ControlUtils.AspContainer(this), new object[] { dataItem, this });
        }
        catch (IntroException x)
        {
          throw new IntroException("{0} ({1})", x.Message, ControlUtils.AspContainer(this));
        }
      }
      return d;
    }
  }
}
