/*
 * Lists search results through a repeater, binding itself before render if nothing bound it
 * earlier, and can lay items out in rows of rowLength with a row separator between rows and empty
 * filler items at the end. DataBind takes the data source, or GetSource when none is set,
 * validates and applies the itemsVisibleFor and itemsHiddenFor field lists, applies paging with
 * count and stores the resulting item count in _itemsCount. CreateItems then writes the header,
 * items, separators, fillers and footer, asking SelectItemTemplate for each item's template, which
 * relies on _itemsCount to recognise the last items.
 */
namespace Bet.JellyPot.UI.Search
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Web.UI;
  using System.Web.UI.WebControls;

  using Bet.JellyPot.Search;
  using GalviRen;


  /// <summary>
  /// Prohlížec výsledků dotazu nad vyhledávacím polem stránky.
  /// Tento přehlížeč je vhodné použít v situacích, kdy je je potřeba vypsat položky tak, 
  /// aby byly na několika řádkách po určitém počtu výpisů (rowLength) odděleny speciální řádkou
  /// </summary>
  public class SimpleSearchRepeater : BaseSearchRepeater
  {
    /// <summary>    
    /// Šablona "oddělovací řádky" ukládá definici šablony, která je použita
    /// na konci několiká řádek (viz atribut <see cref="rowLength"/>)
    /// </summary>
    protected ITemplate _rowSeparatorTemplate;

    /// <summary>    
    /// Šablona "prázdné položky", kterou uloží v případě, že počet položek ve výpisu není celistvý 
    /// násobek rowLength.
    /// </summary>
    protected ITemplate _emptyItemTemplate;

    /// <summary>
    /// Templates for the first eight items by position: _item0 is the first item, _item1 the
    /// second, and so on; each is reachable under two property names, ItemN and ItemNTemplate.
    /// </summary>
    protected ITemplate _item0;
    protected ITemplate _item1;
    protected ITemplate _item2;
    protected ITemplate _item3;
    protected ITemplate _item4;
    protected ITemplate _item5;
    protected ITemplate _item6;
    protected ITemplate _item7;

    /// <summary>
    /// Počet položek, které se mají vypsat
    /// </summary>
	protected int _itemsCount;

    /// <summary>
    /// Templates for the last eight items counted from the end: _lastItem0 is the last item,
    /// _lastItem1 the one before it; _lastItem0 is also exposed as LastItem and LastItemTemplate.
    /// </summary>
    protected ITemplate _lastItem0;
    protected ITemplate _lastItem1;
    protected ITemplate _lastItem2;
    protected ITemplate _lastItem3;
    protected ITemplate _lastItem4;
    protected ITemplate _lastItem5;
    protected ITemplate _lastItem6;
    protected ITemplate _lastItem7;

    public ITemplate RowSeparatorTemplate
    {
      get { return _rowSeparatorTemplate; }
      set { _rowSeparatorTemplate = value; }
    }

    public ITemplate EmptyItemTemplate
    {
      get { return _emptyItemTemplate; }
      set { _emptyItemTemplate = value; }
    }

    /// <summary>
    /// Šablona "oddělovací řádky" ukládá definici šablony, která je použita
    /// na konci několikáté řádky (viz atribut <see cref="rowLength"/>)
    /// </summary>
    public ITemplate RowSeparator
    {
      get { return RowSeparatorTemplate; }
      set { RowSeparatorTemplate = value; }
    }

    /// <summary>    
    /// Šablona "prázdné položky", kterou uloží v případě, že
    /// počet položek ve výpisu není celistvý násobek rowLength.
    /// </summary>
    public ITemplate EmptyItem
    {
      get { return EmptyItemTemplate; }
      set { EmptyItemTemplate = value; }
    }

    public ITemplate Item0
    {
      get
      {
        return _item0;
      }
      set
      {
        _item0 = value;
      }
    }

    public ITemplate Item1
    {
      get
      {
        return _item1;
      }
      set
      {
        _item1 = value;
      }
    }

    public ITemplate Item2
    {
      get
      {
        return _item2;
      }
      set
      {
        _item2 = value;
      }
    }

    public ITemplate Item3
    {
      get
      {
        return _item3;
      }
      set
      {
        _item3 = value;
      }
    }

    public ITemplate Item4
    {
      get
      {
        return _item4;
      }
      set
      {
        _item4 = value;
      }
    }

    public ITemplate Item5
    {
      get
      {
        return _item5;
      }
      set
      {
        _item5 = value;
      }
    }

    public ITemplate Item6
    {
      get
      {
        return _item6;
      }
      set
      {
        _item6 = value;
      }
    }

    public ITemplate Item7
    {
      get
      {
        return _item7;
      }
      set
      {
        _item7 = value;
      }
    }
    public ITemplate Item0Template 
{get {return _item0;} set {_item0 = value;}}
    public ITemplate Item1Template 
{get {return _item1;} set {_item1 = value;}}
    public ITemplate Item2Template 
{get {return _item2;} set {_item2 = value;}}
    public ITemplate Item3Template 
{get {return _item3;} set {_item3 = value;}}
    public ITemplate Item4Template 
{get {return _item4;} set {_item4 = value;}}
    public ITemplate Item5Template 
{get {return _item5;} set {_item5 = value;}}
    public ITemplate Item6Template 
{get {return _item6;} set {_item6 = value;}}
    public ITemplate Item7Template 
{get {return _item7;} set {_item7 = value;}}

    public ITemplate LastItem
    {
      get
      {
        return _lastItem0;
      }
      set
      {
        _lastItem0 = value;
      }
    }

    public ITemplate LastItem0
    {
      get
      {
        return _lastItem0;
      }
      set
      {
        _lastItem0 = value;
      }
    }

    public ITemplate LastItem1
    {
      get
      {
        return _lastItem1;
      }
      set
      {
        _lastItem1 = value;
      }
    }

    public ITemplate LastItem2
    {
      get
      {
        return _lastItem2;
      }
      set
      {
        _lastItem2 = value;
      }
    }

    public ITemplate LastItem3
    {
      get
      {
        return _lastItem3;
      }
      set
      {
        _lastItem3 = value;
      }
    }

    public ITemplate LastItem4
    {
      get
      {
        return _lastItem4;
      }
      set
      {
        _lastItem4 = value;
      }
    }

    public ITemplate LastItem5
    {
      get
      {
        return _lastItem5;
      }
      set
      {
        _lastItem5 = value;
      }
    }

    public ITemplate LastItem6
    {
      get
      {
        return _lastItem6;
      }
      set
      {
        _lastItem6 = value;
      }
    }

    public ITemplate LastItem7
    {
      get
      {
        return _lastItem7;
      }
      set
      {
        _lastItem7 = value;
      }
    }

    public ITemplate LastItemTemplate
    {
      get
      {
        return _lastItem0;
      }
      set
      {
        _lastItem0 = value;
      }
    }

    public ITemplate LastItem0Template 
    {get {return _lastItem0;} set {_lastItem0 = value;}}
    public ITemplate LastItem1Template 
    {get {return _lastItem1;} set {_lastItem1 = value;}}
    public ITemplate LastItem2Template 
    {get {return _lastItem2;} set {_lastItem2 = value;}}
    public ITemplate LastItem3Template 
    {get {return _lastItem3;} set {_lastItem3 = value;}}
    public ITemplate LastItem4Template 
    {get {return _lastItem4;} set {_lastItem4 = value;}}
    public ITemplate LastItem5Template 
    {get {return _lastItem5;} set {_lastItem5 = value;}}
    public ITemplate LastItem6Template 
    {get {return _lastItem6;} set {_lastItem6 = value;}}
    public ITemplate LastItem7Template 
    {get {return _lastItem7;} set {_lastItem7 = value;}}

    /// <summary>
    /// Udává (jak parametr SearchResultCol.ApplyPaging()) kolik nejvýše prvků
    /// bude součástí konkrétního dataSource, ten je připojen.
    /// Pokud je tento atribut uveden, pak bez ohledu na to, jak je connectDataSource
    /// určeno, pak se seznam komponent, které budou připojeny k (simple) datovému
    /// elementu, zkrátí počet prvků na count (resp. max na počet řádků)
    /// </summary>
    public int count
    {
      get;
      set;
    }

    /// <summary>
    /// Field lists checked against the search definition's fields in DataBind; when either is set,
    /// the results are filtered for the control's language through ApplySecurityPC.
    /// </summary>
    public string itemsVisibleFor { get; set; }
    public string itemsHiddenFor { get; set; }

    /// <summary>
    /// Number of items per row; zero or less turns off row separators and empty-item padding in
    /// CreateItems.
    /// </summary>
    public int rowLength { get; set; }

    /// <summary>
    /// Obsluha události PreRender
    /// </summary>
    /// <param name="e">parametry události</param>
    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      // Binds here if DataBind was not called earlier, so a page need not bind the control
      // explicitly.
      if (!this._isBinded)
        this.DataBind();
    }

    /// <summary>
    /// Připojí objekty do datových elementů.  
    /// </summary>
    public override void DataBind()
    {
      if (this._isBinded)
        return;

      // An explicit DataSource wins, and GetSource is only asked when none is set; with no source
      // at all, nothing is bound.
      IPageableCol dtSrc = (IPageableCol)this.DataSource;
      if (dtSrc == null)
        dtSrc = this.GetSource();
      if (dtSrc == null)
        return;

      // The source must be a SearchResultCol here, since its search definition supplies the field
      // names the attribute lists are checked against.
      SearchDefinition sd = ((SearchResultCol)dtSrc).searchDefinition;

      //  validace atributu itemsVisibleFor, itemsHiddenFor a aplikace v případě, že nejsou chybně uvedeny
      if (this.itemsVisibleFor != null)
      {

        ErrCol errs = Bet.JellyPot.Search.SearchUiUtils.CheckFields(sd.fields, this.itemsVisibleFor, false);
        // Any parse error in the list stops binding with a CmsException whose message lists every
        // error on its own line.
        if (((IACol<ErrMsg>)errs).Count > 0)
        {
          string s = Strings.Join(System.Environment.NewLine, errs.errMsgs);
          throw new CmsException("Chyba parsování controlu Search.SearchRepeater, atribut itemsVisibleFor{0}{0}{1}", System.Environment.NewLine, s);
        }
      }

      if (this.itemsHiddenFor != null)
      {
        ErrCol errs = Bet.JellyPot.Search.SearchUiUtils.CheckFields(sd.fields, this.itemsHiddenFor, false);
        if (((IACol<ErrMsg>)errs).Count > 0)
        {
          string s = Strings.Join(System.Environment.NewLine, errs.errMsgs);
          throw new CmsException("Chyba parsování controlu Search.SearchRepeater, atribut itemsHiddenFor{0}{0}{1}", System.Environment.NewLine, s);
        }
      }

      if (this.itemsVisibleFor != null || this.itemsHiddenFor != null)
      {
        Language wantedLang = LangControlUtils.GetLangForControl(this);
        dtSrc = dtSrc.ApplySecurityPC(wantedLang, this.itemsVisibleFor, this.itemsHiddenFor);
      }

      // Paging runs after filtering, so count limits the already filtered items. _itemsCount is
      // taken from the final collection because SelectItemTemplate compares item indexes against
      // it to find the last items.
      dtSrc = this.ApplyPager(dtSrc, this.count);
      this.DataSource = dtSrc;
      this._itemsCount = dtSrc.Count;
      base.DataBind();
    }

    public virtual void SimpleDataBind()
    {
      // Binds without source lookup, filtering or paging and leaves _itemsCount unchanged, so the
      // LastItemN templates are matched against the count from an earlier DataBind, or zero.
      base.DataBind();
    }

    /// <summary>
    /// Writes the header with the first data item before the first item; before every later item it
    /// writes either a row separator or the ordinary separator, then the item itself with its
    /// index.
    /// </summary>
    protected override void CreateItems(IEnumerable source)
    {
      bool haveHeader = false;
      object firstItem = null;
      int cnt = 0;
      foreach (object ins in source)
      {
        if (!haveHeader)
        {
          firstItem = ins;
          this.WriteItem(ListItemType.Header, this.HeaderTemplate, firstItem, -1);
          haveHeader = true;
        }
        else if (this.rowLength > 0 && cnt % this.rowLength == 0 && this.RowSeparatorTemplate != null)
        {
          // A row separator replaces the ordinary one when cnt, the number of items already
          // written, is a multiple of rowLength; with rowLength 3 it comes before the 4th and 7th
          // items. Separators get the whole source as their data item.
          this.WriteItem(ListItemType.Separator, this.RowSeparatorTemplate, source, -1);
        }
        else
        {
          this.WriteItem(ListItemType.Separator, this.SeparatorTemplate, source, -1);
        }
        // cnt is incremented after being passed as the item's zero-based index, so the next
        // separator check sees how many items are done.
        this.WriteItem(ListItemType.Item, this.SelectItemTemplate(cnt), ins, cnt++);
      }
      // Pads the last row with empty items, each after an ordinary separator, up to a multiple of
      // rowLength: 7 items with rowLength 3 get 2 fillers. There is no padding without an
      // EmptyItemTemplate.
      if (this.rowLength > 0 && this.EmptyItemTemplate!= null)
      {
        while (cnt % this.rowLength != 0)
        {
          this.WriteItem(ListItemType.Separator, this.SeparatorTemplate, source, -1);
          this.WriteItem(ListItemType.Item, this.EmptyItemTemplate, source, -1);
          cnt++;
        }
      }
      // With no items the footer is skipped and NoContentTemplate is written in the header slot
      // instead.
      if (haveHeader)
        this.WriteItem(ListItemType.Footer, this.FooterTemplate, firstItem, -1);
      if (!haveHeader)
        this.WriteItem(ListItemType.Header, this.NoContentTemplate, source, -1);
    }

    /// <summary>
    /// Offers candidate templates to Coalesce in a fixed order. For each position N from 0 to 7 it
    /// offers ItemN when idx equals N, then LastItemN when idx is the N+1-th item from the end;
    /// then AlternatingItemTemplate for odd indexes, and ItemTemplate last. Example with
    /// _itemsCount 5 and idx 4: LastItem0 is offered first (4 + 1 = 5), then Item4, then
    /// ItemTemplate, since 4 is even. An index of 8 or more that is not among the last eight items
    /// only gets the alternating and ordinary templates.
    /// </summary>
    protected virtual ITemplate SelectItemTemplate(int idx)
    {
      ITemplate result = null;
      if (idx == 0)
      {
        result = Coalesce(result, this.Item0);
      }
      // LastItem0 is offered right after Item0, so for a single result both are candidates for
      // index 0, Item0 first.
      if (idx + 1 == this._itemsCount)
      {
        result = Coalesce(result, this.LastItem0);
      }
      
      if (idx == 1)
      {
        result = Coalesce(result, this.Item1);
      }
      if (idx + 2 == this._itemsCount)
      {
        result = Coalesce(result, this.LastItem1);
      }
      
      if (idx == 2)
      {
        result = Coalesce(result, this.Item2);
      }
      if (idx + 3 == this._itemsCount)
      {
        result = Coalesce(result, this.LastItem2);
      }
      
      if (idx == 3)
      {
        result = Coalesce(result, this.Item3);
      }
      if (idx + 4 == this._itemsCount)
      {
        result = Coalesce(result, this.LastItem3);
      }
      
      if (idx == 4)
      {
        result = Coalesce(result, this.Item4);
      }
      if (idx + 5 == this._itemsCount)
      {
        result = Coalesce(result, this.LastItem4);
      }
      
      if (idx == 5)
      {
        result = Coalesce(result, this.Item5);
      }
      if (idx + 6 == this._itemsCount)
      {
        result = Coalesce(result, this.LastItem5);
      }
      
      if (idx == 6)
      {
        result = Coalesce(result, this.Item6);
      }
      if (idx + 7 == this._itemsCount)
      {
        result = Coalesce(result, this.LastItem6);
      }
      
      if (idx == 7)
      {
        result = Coalesce(result, this.Item7);
      }
      if (idx + 8 == this._itemsCount)
      {
        result = Coalesce(result, this.LastItem7);
      }

      if (idx % 2 == 1)
      {
        result = Coalesce(result, this.AlternatingItemTemplate);
      }
      return Coalesce(result, this.ItemTemplate);
    }
  }
}
