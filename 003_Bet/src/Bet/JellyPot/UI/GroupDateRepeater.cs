/*
 * Repeats CMS variables and groups them by a date field, writing nested year, month, week and day
 * header and footer templates wherever the date moves into a new period. CreateItems walks the
 * source once and compares each item's date only with the previous item's. Footers are bound to
 * the previous item, and headers to the new one. Because only neighbours are compared, equal dates
 * split into several groups unless the source is ordered by that field. OnLoad requires groupBy to
 * name a direct field, and each item's field must be of type Date or DateTime.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;


namespace Bet.JellyPot.UI
{
  public class GroupDateRepeater : BaseSimpleRepeater, IContainerable, ISimpleBindableRepeater
  {
    public ITemplate DayHeader { get; set; }
    public ITemplate DayFooter { get; set; }

    public ITemplate WeekHeader { get; set; }
    public ITemplate WeekFooter { get; set; }

    public ITemplate MonthHeader { get; set; }
    public ITemplate MonthFooter { get; set; }

    public ITemplate YearHeader { get; set; }
    public ITemplate YearFooter { get; set; }

    public string groupBy { get; set; }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      if (groupBy == null || groupBy == "")
        throw new CmsArgumentException("Control GroupDateRepeater musí mít uveden atribut *groupyBy*. ({0}).", ControlUtils.AspContainer(this));
      // A dot would make the field a path; only fields directly on the variable are allowed.
      if (groupBy.Contains("."))
        throw new CmsArgumentException("Atribut *groupBy* musí obsahovat přimo pole proměnné, tj. nesmí obsahovat tečku. (control GroupDateRepeater in {0}).",
                                       ControlUtils.AspContainer(this));
    }

    protected override void CreateItems(System.Collections.IEnumerable source)
    {
      DateTime lastDate = DateTime.MinValue;
      Variable lastVar = null;
      int itemIdx = 0;

      foreach (Variable v in source)
      {
        IField f = v.GetField(groupBy, NotFoundMode.ReturnNull);
        // A missing field and a field of type None are reported the same way.
        if (f == null || f.Type.typeName == CmsFieldTypeName.None)
          throw new CmsArgumentException("Aktuální proměnná neobsahuje pole *{0}* zadané jako vlastnost *groupBy* (control GroupDateRepeater in {1}).",
                                         groupBy, ControlUtils.AspContainer(this));
        if (f.Type.typeName != CmsFieldTypeName.Date && f.Type.typeName != CmsFieldTypeName.DateTime)
          throw new CmsArgumentException("Pole *{0}* zadané jako vlastnost *groupBy* musí být typu *Date* nebo *DateTime* (control GroupDateRepeater in {1}).",
                                         groupBy, ControlUtils.AspContainer(this));
        object val = f.RealValue(LangControlUtils.GetLangForControl(this));

        DateTime currDate = (DateTime)val;
        // The first item opens every level: the overall header, then the year, month, week and day
        // headers.
        if (lastVar == null)
        {
          WriteItem(ListItemType.Header, Header, v, -1);

          WriteItem(ListItemType.Header, YearHeader, v, -1);

          WriteItem(ListItemType.Header, MonthHeader, v, -1);

          WriteItem(ListItemType.Header, WeekHeader, v, -1);

          WriteItem(ListItemType.Header, DayHeader, v, -1);
        }
        else
        {
          // Set to true when any footer WriteItem call below returns true.
          bool footerByDay = false;

          bool dayChange = lastDate.Date != currDate.Date;
          // Weeks are compared by their start day. A month end that falls inside a week changes
          // the month but not the week.
          bool weekChange = DateUtils.MoveToStartOfWeek(lastDate.Date) != DateUtils.MoveToStartOfWeek(currDate.Date);
          // The year is compared too, so the same month in another year still counts as a change.
          bool monthChange = lastDate.Year != currDate.Year || lastDate.Month != currDate.Month;
          bool yearChange = lastDate.Year != currDate.Year;

          // Footers close from day outward to year, and headers then open from year inward to day,
          // so the nesting stays balanced.
          if (dayChange)
            footerByDay |= WriteItem(ListItemType.Footer, DayFooter, lastVar, -1);

          if (weekChange)
            footerByDay |= WriteItem(ListItemType.Footer, WeekFooter, lastVar, -1);

          if (monthChange)
            footerByDay |= WriteItem(ListItemType.Footer, MonthFooter, lastVar, -1);

          if (yearChange)
            footerByDay |= WriteItem(ListItemType.Footer, YearFooter, lastVar, -1);


          if (yearChange)
            WriteItem(ListItemType.Header, YearHeader, v, -1);

          if (monthChange)
            WriteItem(ListItemType.Header, MonthHeader, v, -1);

          if (weekChange)
            WriteItem(ListItemType.Header, WeekHeader, v, -1);

          if (dayChange)
            WriteItem(ListItemType.Header, DayHeader, v, -1);

          // The separator is written only when no footer produced output between the two items.
          if (!footerByDay)
            WriteItem(ListItemType.Separator, Separator, lastVar, -1);
        }
        // Only item templates advance the index; headers, footers and separators get -1.
        WriteItem(ListItemType.Item, ItemTemplate, v, itemIdx++);

        lastDate = currDate;
        lastVar = v;
      }

      // After the last item, the open day, week, month and year groups close from inner to outer,
      // followed by the overall footer, all bound to the last item.
      if (lastVar != null)
      {
        WriteItem(ListItemType.Header, DayFooter, lastVar, -1);
        WriteItem(ListItemType.Header, WeekFooter, lastVar, -1);
        WriteItem(ListItemType.Header, MonthFooter, lastVar, -1);
        WriteItem(ListItemType.Header, YearFooter, lastVar, -1);

        WriteItem(ListItemType.Header, Footer, lastVar, -1);
      }
      else
      {
        // With no items, the no-content template is bound to the container variable, which may be
        // null.
        Variable var = ControlUtils.GetContainerVariable(this, NotFoundMode.ReturnNull);
        WriteItem(ListItemType.Header, NoContentTemplate, var, -1);
      }
    }
  }
}
