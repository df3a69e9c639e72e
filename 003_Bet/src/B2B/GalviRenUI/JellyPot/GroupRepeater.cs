/*
 * Renders a sequence of Variable items in runs that share a group key, wrapping each run in group
 * header and footer templates, with group separators between runs and item separators only between
 * items of one run. The key is the groupBy field read in the control's language, and a run ends
 * when the key changes.
 */
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Bet.JellyPot.UI
{
    public class GroupRepeater : BaseSimpleRepeater, IContainerable, ISimpleBindableRepeater
    {
      /// <summary>
      /// Only consecutive keys are compared, so the same value on items that are not adjacent
      /// starts a new group.
      /// </summary>
      public string groupBy { get; set; }
      // taktiez dlhsie nazvy
      public string groupByField { get { return groupBy; } set { groupBy = value; } }

      protected ITemplate _groupHeaderTemplate;
      public ITemplate GroupHeaderTemplate { get { return _groupHeaderTemplate; } set { _groupHeaderTemplate = value; } }
      public ITemplate GroupHeader { get { return _groupHeaderTemplate; } set { _groupHeaderTemplate = value; } }

      protected ITemplate _groupFooterTemplate;
      public ITemplate GroupFooterTemplate { get { return _groupFooterTemplate; } set { _groupFooterTemplate = value; } }
      public ITemplate GroupFooter { get { return _groupFooterTemplate; } set { _groupFooterTemplate = value; } }

      protected ITemplate _groupSeparatorTemplate;
      public ITemplate GroupSeparatorTemplate { get { return _groupSeparatorTemplate; } set { _groupSeparatorTemplate = value; } }
      public ITemplate GroupSeparator { get { return _groupSeparatorTemplate; } set { _groupSeparatorTemplate = value; } }

      //******************************************************************
      protected override void CreateItems(IEnumerable source)
      {
        bool header = false;
        int i = 0;  // celkovy pocet
        string lastGroupValue = "";
        Variable lastGroup = null;
        Variable lastItem = null;
        foreach (Variable arg in source)
        {
          // itemSprt marks an item that directly follows a header, so no item separator is written
          // before it.
          bool itemSprt = false;
          if (!header)
          {
            lastItem = arg;
            WriteItem(ListItemType.Header, HeaderTemplate, lastItem, -1);
            header = true;
            itemSprt = true;
          }

          string groupValue = arg.GetField(groupByField).Value(LangControlUtils.GetLangForControl(this));
          // The comparison ignores case, so keys differing only in case stay in one group.
          if (! GalviRen.Strings.Compare(lastGroupValue, groupValue, GalviRen.Case.Insenzitive))
          {
            // Footer and group separator are written only once a group exists, so none precede the
            // first group.
            if (lastGroup != null)
            {
              WriteItem(ListItemType.Separator, GroupFooter, lastGroup, -1);
              WriteItem(ListItemType.Separator, GroupSeparator);
            }
            lastGroup = arg;
            lastGroupValue = groupValue;
            // Group headers and footers are written as Separator items bound to the group's first
            // element.
            WriteItem(ListItemType.Separator, GroupHeader, lastGroup, -1);
            itemSprt = true;
          }

          if (!itemSprt) WriteItem(ListItemType.Separator, SeparatorTemplate);
          // i counts items across all groups, not within one group.
          WriteItem(ListItemType.Item, ItemTemplate, arg, i++);
        }

        //last group footer
        if (lastGroup != null)
        {
          WriteItem(ListItemType.Separator, GroupFooter, lastGroup, -1);
        }

        if (header) WriteItem(ListItemType.Footer, FooterTemplate, lastItem, -1);
        if (!header) WriteItem(ListItemType.Header, NoContentTemplate);
      }
    }
}
