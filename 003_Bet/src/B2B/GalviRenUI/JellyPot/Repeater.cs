/*
 * Template-driven repeater that writes a header, separators between items, the items and a footer.
 * It picks each item's template by the item's position from the start, from the end, or in a
 * repeating cycle. Optional features add a separator and footer after a set number of items, a
 * different separator at the start of each row, and empty cells that pad the last row. When the
 * source yields nothing, it writes NoContentTemplate bound to the container variable.
 */
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;
using Bet.AppBase.UI;
using Bet.JellyPot;

namespace Bet.JellyPot.UI {
    /// <summary>
    /// Adds no members; gives SimpleRepeater the name Repeater.
    /// </summary>
    public class Repeater: SimpleRepeater
    {
    }

  /// <summary>
  /// SimpleRepeater. Jednoducha databinding komponenta
  /// </summary>
    public class SimpleRepeater : BaseSimpleRepeater, IContainerable, ISimpleBindableRepeater
    {
      /// <summary>
      /// Item count used by SelectItemTemplate; int.MaxValue when unknown, so the lastItemN
      /// templates never match.
      /// </summary>
      protected int _itemsCount;

      //******************************************************************
      //##################################################################
      // properties
      public ITemplate moreSeparator { get; set; }
      /// <summary>
      /// Written once after all items, only if moreSeparator was emitted.
      /// </summary>
      public ITemplate moreFooter { get; set; }
      /// <summary>
      /// Replaces the normal separator before every item whose index is a multiple of rowLength.
      /// </summary>
      public ITemplate rowSeparator { get; set; }
      public ITemplate emptyItem { get; set; }
      public ITemplate item1 { get; set; }
      public ITemplate item2 { get; set; }
      public ITemplate item3 { get; set; }
      public ITemplate item4 { get; set; }
      public ITemplate item5 { get; set; }
      public ITemplate item6 { get; set; }
      public ITemplate item7 { get; set; }
      public ITemplate item8 { get; set; }
      public ITemplate item9 { get; set; }
      public ITemplate item10 { get; set; }
      public ITemplate lastItem { get { return lastItem1; } set { lastItem1 = value; } }
      public ITemplate lastItem1 { get; set; }
      public ITemplate lastItem2 { get; set; }
      public ITemplate lastItem3 { get; set; }
      public ITemplate lastItem4 { get; set; }
      public ITemplate lastItem5 { get; set; }
      public ITemplate lastItem6 { get; set; }
      public ITemplate lastItem7 { get; set; }
      public ITemplate lastItem8 { get; set; }
      public ITemplate lastItem9 { get; set; }
      public ITemplate lastItem10 { get; set; }
      public ITemplate altItem { get { return AlternatingItemTemplate; } set { AlternatingItemTemplate = value; } }
      /// <summary>
      /// item2n and altItem both map to AlternatingItemTemplate.
      /// </summary>
      public ITemplate item2n { get { return altItem; } set { altItem = value; } }
      public ITemplate item3n { get; set; }
      public ITemplate item4n { get; set; }
      public ITemplate item5n { get; set; }
      public ITemplate item6n { get; set; }
      public ITemplate item7n { get; set; }
      public ITemplate item8n { get; set; }
      public ITemplate item9n { get; set; }
      public ITemplate item10n { get; set; }
      /// <summary>
      /// Index before which moreSeparator is written; 0 or negative never fires, because index 0
      /// always takes the header branch.
      /// </summary>
      public int moreCount { get; set; }
      public int rowLength { get; set; }

      //******************************************************************
      // ziskavanie dat
      protected override void CreateItems(IEnumerable source)
      {
        // Passing false keeps the source from being walked twice; an unknown count is treated as
        // unlimited.
        _itemsCount = GetCount(source, false);
        if (_itemsCount == -1) _itemsCount = int.MaxValue;

        bool header = false;
        bool footer = false;
        object lastItem = null;
        int i = 0;  // celkovy pocet
        foreach (object arg in source)
        {
          // The header is bound to the first item. Separator priority is moreSeparator, then
          // rowSeparator, then SeparatorTemplate; with rowLength 3, rowSeparator precedes items 3,
          // 6 and so on.
          if (! header) 
          {
            WriteItem(ListItemType.Header, HeaderTemplate, arg, -1);
            header = true;
          }
          else if (moreSeparator != null && i == moreCount)
          {
            footer = true;
            WriteItem(ListItemType.Separator, moreSeparator, lastItem, -1);
          }
          else if (rowLength > 0 && i % rowLength == 0 && rowSeparator != null)
          {
            WriteItem(ListItemType.Separator, rowSeparator, lastItem, -1);
          }
          else
          {
            WriteItem(ListItemType.Separator, SeparatorTemplate, lastItem, -1);
          }
          // The post-increment passes the current index and then advances the total.
          WriteItem(ListItemType.Item, SelectItemTemplate(i), arg, i++);
          lastItem = arg;
        }

        // na konci doplnit nedostajuce prvky v riadku
        if (rowLength > 0 && emptyItem != null)
        {
          // With 7 items and rowLength 3, i goes from 7 to 9, adding two empty cells, each
          // preceded by a separator.
          while (i % rowLength != 0)
          {
            WriteItem(ListItemType.Separator, SeparatorTemplate, lastItem, -1);
            WriteItem(ListItemType.Item, emptyItem, lastItem, -1);
            i++;
          }
        }

        
        if (footer) WriteItem(ListItemType.Separator, moreFooter, lastItem, -1);
        if (header) WriteItem(ListItemType.Footer, FooterTemplate, lastItem, -1);
        // An empty source writes NoContentTemplate as a Header item bound to the container
        // variable, or to 0 if there is none.
        if (!header) 
        {
          Variable cont = ControlUtils.GetContainerVariable(this, NotFoundMode.ReturnNull);
          WriteItem(ListItemType.Header, NoContentTemplate, cont, -1);
        }
      }

      // item s alternativnymi templatom
      protected virtual ITemplate SelectItemTemplate(int idx)
      {
        // The first non-null template found wins. From-start and from-end checks alternate by
        // depth, then the cycles run from item10n down to item2n, with ItemTemplate as fallback.
        // Example: with 6 items, idx 5 takes lastItem1 before item6, and item6n before item2n.
        ITemplate t = null;
        // prvy
        if (idx == 0) t = Coalesce(t, item1);
        if (idx + 1 == _itemsCount) t = Coalesce(t, lastItem1);
        if (idx == 1) t = Coalesce(t, item2);
        if (idx + 2 == _itemsCount) t = Coalesce(t, lastItem2);
        if (idx == 2) t = Coalesce(t, item3);
        if (idx + 3 == _itemsCount) t = Coalesce(t, lastItem3);
        if (idx == 3) t = Coalesce(t, item4);
        if (idx + 4 == _itemsCount) t = Coalesce(t, lastItem4);
        if (idx == 4) t = Coalesce(t, item5);
        if (idx + 5 == _itemsCount) t = Coalesce(t, lastItem5);
        if (idx == 5) t = Coalesce(t, item6);
        if (idx + 6 == _itemsCount) t = Coalesce(t, lastItem6);
        if (idx == 6) t = Coalesce(t, item7);
        if (idx + 7 == _itemsCount) t = Coalesce(t, lastItem7);
        if (idx == 7) t = Coalesce(t, item8);
        if (idx + 8 == _itemsCount) t = Coalesce(t, lastItem8);
        if (idx == 8) t = Coalesce(t, item9);
        if (idx + 9 == _itemsCount) t = Coalesce(t, lastItem9);
        if (idx == 9) t = Coalesce(t, item10);
        if (idx + 10 == _itemsCount) t = Coalesce(t, lastItem10);
        if (idx % 10 == 9) t = Coalesce(t, item10n);
        if (idx %  9 == 8) t = Coalesce(t, item9n);
        if (idx %  8 == 7) t = Coalesce(t, item8n);
        if (idx %  7 == 6) t = Coalesce(t, item7n);
        if (idx %  6 == 5) t = Coalesce(t, item6n);
        if (idx %  5 == 4) t = Coalesce(t, item5n);
        if (idx %  4 == 3) t = Coalesce(t, item4n);
        if (idx %  3 == 2) t = Coalesce(t, item3n);
        if (idx %  2 == 1) t = Coalesce(t, item2n);
        return Coalesce(t, ItemTemplate);
      }
    }

}
