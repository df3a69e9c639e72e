/*
 * Renders a bound sequence as a header, balanced columns and a footer, or only NoContentTemplate
 * when the sequence is empty. CreateItems counts the elements, gets from CalcColumnStarts the
 * index that opens each column after the first, then writes items with separators between them and
 * column separators at those indexes. Short columns and missing columns can be padded with empty
 * templates, and SelectItemTemplate picks an alternating template from the item's position within
 * its column.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;
using System.Collections;

namespace Bet.JellyPot.UI {

    public class ColumnRepeater : BaseSimpleRepeater, IContainerable, ISimpleBindableRepeater
    {
      public ITemplate ColumnSeparator { get; set; }
      public ITemplate ColumnSeparatorTemplate { get { return ColumnSeparator; } set { ColumnSeparator = value; } }

      public ITemplate EmptyColumn { get; set; }
      public ITemplate EmptyColumnTemplate { get { return EmptyColumn; } set { EmptyColumn = value; } }

      public ITemplate EmptyItem { get; set; }
      public ITemplate EmptyItemTemplate { get { return EmptyItem; } set { EmptyItem = value; } }

      /// <summary>
      /// AltItem1 has no field of its own; it reads and writes AlternatingItemTemplate.
      /// </summary>
      public ITemplate AltItem1 { get { return AlternatingItemTemplate; } set { AlternatingItemTemplate = value; } }
      protected ITemplate altItem2; public ITemplate AltItem2 { get { return altItem2; } set { altItem2 = value; } }
      protected ITemplate altItem3; public ITemplate AltItem3 { get { return altItem3; } set { altItem3 = value; } }
      protected ITemplate altItem4; public ITemplate AltItem4 { get { return altItem4; } set { altItem4 = value; } }
      protected ITemplate altItem5; public ITemplate AltItem5 { get { return altItem5; } set { altItem5 = value; } }
      protected ITemplate altItem6; public ITemplate AltItem6 { get { return altItem6; } set { altItem6 = value; } }
      protected ITemplate altItem7; public ITemplate AltItem7 { get { return altItem7; } set { altItem7 = value; } }
      protected ITemplate altItem8; public ITemplate AltItem8 { get { return altItem8; } set { altItem8 = value; } }
      
      /// <summary>
      /// A value of 0 or 1 gives a single column with no column separators.
      /// </summary>
      public int columnCount { get; set; }

      //******************************************************************
      protected override void CreateItems(IEnumerable source)
      {
        bool header = false;
        object lastItem = null;
        int i = 0;  // celkovy pocet
        int j = 0;  // pocet v riadku

        // na dosiahnutie vyvazenosti stlpcov je treba rozlozit prvky symetricky
        int total = GetCount(source);
        int[] columnStarts = CalcColumnStarts(columnCount, total);
        int cncnt = 0;
        int rowlen = total;
        // rowlen is the length of the longest column, the ceiling of total / columnCount; 10 items
        // in 3 columns give 4.
        if (columnCount > 1) rowlen = (total + columnCount - 1) / columnCount;

        foreach (object arg in source)
        {
          // The first element binds the header, then falls through to be written as the first item
          // with no separator, since index 0 never matches a column start.
          if (! header) 
          {
            // lastItem is set only here, so the footer is bound to the first element too.
            lastItem = arg;
            WriteItem(ListItemType.Header, HeaderTemplate, lastItem, -1);
            header = true;
          }
          else if (cncnt < columnStarts.Length && i == columnStarts[cncnt])
          {
            // zalepenie prazdnych miest na konci riadku
            if (j < rowlen && EmptyItemTemplate != null)
            {
              // A column that ended with fewer than rowlen items gets one empty item before the
              // column separator, only when EmptyItemTemplate is set.
              WriteItem(ListItemType.Separator, SeparatorTemplate);
              WriteItem(ListItemType.Item, EmptyItemTemplate);
            }

            WriteItem(ListItemType.Separator, ColumnSeparatorTemplate);
            cncnt++;
            j = 0;
          }
          else
          {
            WriteItem(ListItemType.Separator, SeparatorTemplate);
          }

          // j is the position in the current column and drives template alternation; i is the
          // position in the whole sequence.
          WriteItem(ListItemType.Item, SelectItemTemplate(j++), arg, i++);
        }

        // posledny doplnkovy prvok
        if (j < rowlen && EmptyItemTemplate != null)
        {
          // The loop pads only when a new column opens, so the last column is padded here.
          WriteItem(ListItemType.Separator, SeparatorTemplate);
          WriteItem(ListItemType.Item, EmptyItemTemplate);
        }
        // na konci doplnit prazdne stlpce
        if (EmptyColumnTemplate != null)
        {
          // Fills columns that got no element: 2 items in 4 columns give starts [1, 2, 2], only
          // the first is reached, so two empty columns follow.
          while (cncnt < columnStarts.Length)
          {
            WriteItem(ListItemType.Separator, ColumnSeparatorTemplate);
            WriteItem(ListItemType.Item, EmptyColumnTemplate);
            cncnt++;
          }
        }

        if (header) WriteItem(ListItemType.Footer, FooterTemplate, lastItem, -1);
        // An empty source writes NoContentTemplate in the header slot and no footer.
        if (!header) WriteItem(ListItemType.Header, NoContentTemplate);
      }

      /// <summary>
      /// Each column takes the ceiling of the remaining count over the remaining columns. For 10
      /// items in 3 columns, (10+2)/3 gives start 4, then (6+1)/2 gives 7, so [4, 7] and sizes 4,
      /// 3, 3. Starts may repeat when count is below cCount.
      /// </summary>
      protected static int[] CalcColumnStarts(int cCount, int count)
      {
        if (cCount <= 1 || count <= 0) return new int[0];
        List<int> idx = new List<int>();
        int cols = cCount;
        int cnt = count;
        int start = 0;
        while (cols > 1)
        {
          start = (cnt + cols - 1) / cols + start;
          idx.Add(start);
          cols--;
          cnt = count - start;
        }
        return idx.ToArray();
      }

      // item s alternativnymi templatom
      protected virtual ITemplate SelectItemTemplate(int idx) 
      {
        // Periods are tested from 9 down to 2, each passing the current choice to Coalesce first,
        // with ItemTemplate last; position 8 matches both AltItem8 and AltItem2.
        ITemplate t = null;
        if (idx % 9 == 8) t = Coalesce(t, AltItem8);
        if (idx % 8 == 7) t = Coalesce(t, AltItem7);
        if (idx % 7 == 6) t = Coalesce(t, AltItem6);
        if (idx % 6 == 5) t = Coalesce(t, AltItem5);
        if (idx % 5 == 4) t = Coalesce(t, AltItem4);
        if (idx % 4 == 3) t = Coalesce(t, AltItem3);
        if (idx % 3 == 2) t = Coalesce(t, AltItem2);
        if (idx % 2 == 1) t = Coalesce(t, AlternatingItemTemplate);
        return Coalesce(t, ItemTemplate);
      }
    }
}
