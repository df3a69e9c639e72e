using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Util;
using GalviRen;
using Bet.AppBase.UI;
using System.Text.RegularExpressions;
using System.Web.Security;

namespace Bet.AppBase.UI
{
  [ParseChildren(true)]
  public class HiddenLong : Control
  {
    public long Value { get; set; }

    protected long valueVS
    {
      get { return Conv.ToLong(ViewState["value"]); }
      set { ViewState["value"] = value; }
    }

    private NameValueCollection _atts;

    /// <summary> Atribut u elementu, zadaný v aspx </summary>
    public void setAtt(string key, string value)
    {
      if (value == null)
      {
        if (_atts != null)
        {
          _atts.Remove(key);
        }
      }
      else
      {
        if (_atts == null)
        {
          _atts = new NameValueCollection();
        }
        _atts.Set(key, value);
      }
    }

    /// <summary> Hodnota atributu </summary>
    public string getAtt(string name)
    {
      string value = null;
      if (_atts != null)
      {
        value = _atts[name];
      }
      return value;
    }

    public void removeAtt(string key)
    {
      if (_atts != null)
      {
        _atts.Remove(key);
      }
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      Value = Conv.ToLong(Page.Request.Form[ID]);
    }

    protected override void LoadViewState(object savedState)
    {
      base.LoadViewState(savedState);
      // When the field was posted, the value read in OnInit wins. View state is used only when the
      // form does not carry it.
      if (Page.Request.Form[ID] == null)
      {
        Value = valueVS;
      }
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      valueVS = Value;
    }

    protected override object SaveViewState()
    {
      // View state is written again at save as well as at prerender, so changes made after
      // OnPreRender are kept.
      valueVS = Value;
      return base.SaveViewState();
    }

    protected override void Render(HtmlTextWriter w)
    {
      w.Write("<input type=\"hidden\" name=\"{0}\" value=\"{1}\"", ID, Value);
      if (_atts != null)
      {
        foreach (string attKey in _atts.Keys)
        {
          w.Write(" {0}=\"{1}\"", attKey, HtmlUtils.ToHtmlAttribute(_atts[attKey]));
        }
      }
      w.Write(" />");
    }

    
    /// <summary> Konstruktor </summary>
    public HiddenLong() { }
  }//class HiddenLong
}//namespace Bet.AppBase.UI

namespace Bet.AppBase.UI
{
	/// <summary>
	/// Skryté pole formuláře s automatickým plněním hodnoty.
	/// </summary>
	[ParseChildren(true)]
	public class Hidden : Control
	{
    private NameValueCollection _atts;

    public string Value { get; set; }

    protected string valueVS
    {
      get { return Conv.ToStringN(ViewState["value"]); }
      set { ViewState["value"] = value; }
    }

    /// <summary> Atribut u elementu, zadaný v aspx </summary>
    public void setAtt(string key, string value)
    {
      if (value == null)
      {
        if (_atts != null)
        _atts.Remove(key);
      }
      else
      {
        if (_atts == null)
          _atts = new NameValueCollection();
        _atts.Set(key, value);
      }
    }

    /// <summary> Hodnota atributu </summary>
    public string getAtt(string name)
    {
      string value = null;
      if (_atts != null)
        value = _atts[name];
      return value;
    }

    public void removeAtt(string key)
    {
      if (_atts != null)
        _atts.Remove(key);
    }

    /// <summary>
    /// Konstruktor
    /// </summary>
    public Hidden()
    {
      Value = "";
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      if (Page.Request.Form[ID] != null)
      {
        Value = Page.Request.Form[ID];
      }
      // The query string is read after the form, so it overrides a posted value when both are
      // present.
      if (Page.Request.QueryString[ID] != null)
      {
        Value = Page.Request.QueryString[ID];
      }
    }

    protected override void LoadViewState(object savedState)
    {
      base.LoadViewState(savedState);
      // Stored state is restored only on postback and only when neither the form nor the query
      // string supplies the field.
      if (Page.Request.Form[ID] == null && Page.Request.QueryString[ID] == null && Page.IsPostBack)
      {
        Value = valueVS;
      }
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      valueVS = Value;
    }

    protected override object SaveViewState()
    {
      valueVS = Value;
      return base.SaveViewState();
    }

    protected override void Render(HtmlTextWriter w)
    {
      w.Write("<input type=\"hidden\" name=\"{0}\" value=\"{1}\"", ID, HtmlUtils.ToHtmlAttribute(Value));
      if (_atts != null)
      {
        foreach (string attKey in _atts.Keys)
        {
          w.Write(" {0}=\"{1}\"", attKey, HtmlUtils.ToHtmlAttribute(_atts[attKey]));
        }
      }
      w.Write(" />");
    }



	}//class Hidden
}//namespace Bet.AppBase.UI

namespace Bet.AppBase.UI
{
 [ParseChildren(true)]
	public class Img : Div
	{
		/// <summary> Konstruktor </summary>
		public Img()
		{
			tag="img";
			noContent=true;
		}
		
		public String longdesc
		{
			get { return getAtt("longdesc"); }
			set { setAtt("longdesc",value); }
		}
		
		public int Height
		{
      get { return Conv.ToInt(getAtt("height")); }
			// Sizes are kept as attribute strings and parsed back on read, so setting 0 still
			// writes the attribute.
			set { setAtt("height",value.ToString()); }
		}

    public int Width
    {
      get { return Conv.ToInt(getAtt("width")); }
      set { setAtt("width", value.ToString()); }
    } 

    public string src
    {
      get { return getAtt("src"); }
      set { setAtt("src", value); }
    }

    public string alt
    {
      get { return getAtt("alt"); }
      set { setAtt("alt", value); }
    }

    public string appSrc
    {
      set {
        string prefix = "";
        // In a virtual directory the lowercased application path is prepended directly, so the
        // value needs its own leading slash. For example, "/MyApp" with "/img/a.png" gives
        // "/myapp/img/a.png".
        if (System.Web.HttpContext.Current.Request.ApplicationPath!="/") {
          prefix = System.Web.HttpContext.Current.Request.ApplicationPath.ToLower();
        }
        setAtt("src", prefix+value);
      }
    }
	}//class Img
}//namespace Bet.AppBase.UI
namespace Bet.AppBase.UI
{

	/// <summary>
	/// Základ vstupního elementu
	/// </summary>
	[ParseChildren(true)]
	public class Input : Div
	{

    protected string _value = null;
    protected bool _isPassword;

    /// <summary>
		/// Konstruktor
		/// </summary>
		public Input()
		{
			tag="input";
			noContent=true;
		}

		public string Value {
			get { return _value;}
			set { _value=value; }
		}
		
		public int IntValue
		{
      get { return Conv.ToInt(_value); }
			set { _value = value.ToString(); }
		}


    public string AdditionalValue
    {
      get { return Conv.ToString(ViewState["AdditionalValue"]); }
      set { ViewState["AdditionalValue"] = value; }
    }

    public bool isEmpty { get { return GalviRen.Strings.IsNullEmptyOrWhite(_value); } }

    protected string valueVS
    {
      get { return Conv.ToStringN(ViewState["value"]); }
      set { ViewState["value"] = value; }
    }
    
    public string onfocus
    {
      get { return getAtt("onfocus"); }
      set { setAtt("onfocus", value); }
    }

    public string onblur
    {
      get { return getAtt("onblur"); }
      set { setAtt("onblur", value); }
    }

    public string onchange
    {
      get { return getAtt("onchange"); }
      set { setAtt("onchange", value); }
    }

    public string onselect {
      get { return getAtt("onselect"); }
      set {setAtt("onselect",value); }
    }
    public bool isPassword { get; set; }

    public int tabIndex
    {
      get { return Conv.ToInt(getAtt("tabindex"), -1); }
      set { setAtt("tabindex", value.ToString()); }
    }

    public string placeholder
    {
      get { return getAtt("placeholder"); }
      set { setAtt("placeholder", value); }
    }

    public bool Readonly
    {
      get { return Conv.ToBool(ViewState["Readonly"]); }
      set { ViewState["Readonly"] = value; }
    }

    public bool Enabled
    {
      // The flag is stored inverted under "disabled".
      get { return !Conv.ToBool(ViewState["disabled"]); }
      set { ViewState["disabled"] = !value; }
    }

    public string onEnter { get; set; }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      if (Page.Request.Form[ID] != null)
        Value = Conv.ToStringN(Page.Request.Form[ID]) ;
    }
    
    protected override void LoadViewState(object savedState)
    {
      base.LoadViewState(savedState);
      if (Page.Request.Form[ID] == null)
      {
        Value = valueVS;
      }
    }

    protected override void OnPreRender(EventArgs e)
    {
      // The class is adjusted before base.OnPreRender so the base sees the final Class.
      if (Readonly)
      {
        Class = CssUtils.AddClass(Class, "readonly");
        setAtt("readonly","readonly");
      }
      else
      {
        Class = CssUtils.RemoveClass(Class, "readonly");
      }
      base.OnPreRender(e);
      valueVS = Value;
    }

    protected override object SaveViewState()
    {
      valueVS = Value;
      return base.SaveViewState();
    }

    /// <summary> Doplní hodnotu, Pokud není inicializována </summary>
    public void EnsureValue(){
      Value = Conv.ToStringN(Page.Request.Form[ID]);
      // When nothing was posted, this falls back to the stored value, which is null if none was
      // saved.
      if (Page.Request.Form[ID] == null)
        Value = valueVS;
    }

    protected override void Render(HtmlTextWriter w)
    {
      // onkeydown and onEnter cannot both be set, because onEnter is delivered through onkeydown.
      if (! Strings.IsNullOrEmpty(this.onkeydown) && ! Strings.IsNullOrEmpty(this.onEnter)){
        throw new Exception("Lze nastavit jen jednu z udalosti onKeyDown nebo onEnter.");
      }
      if (!Strings.IsNullOrEmpty(onEnter))
      {
        this.onkeydown = "BetJs.Utils.OnEnter(this, event, function(){" + onEnter + "});";
      }
      // The name is the ID, because OnInit and LoadViewState look the posted value up by ID.
      setAtt("name", ID);
      setAtt("value", Value);
      if (isPassword)
      {
        setAtt("type", "password");
      }
      else
      {
        setAtt("type", "text");
      }
      // Browsers do not post disabled fields, so on postback the value comes back from view state
      // in LoadViewState.
      if(!Enabled)
      {
        setAtt("disabled","disabled");
      }

      base.Render(w);
    }
	}//class Input
}//namespace Bet.AppBase.UI
namespace Bet.AppBase.UI
{
 /** <summary> Základ zásuvného elementu </summary> 
  * <remarks> Není doplňována aktuální hodnota </remarks>
  * <example> 
  * %JsButton id="btn" textSrc="BUTTON.ok" class="mybutton otherStyle" runat="server"% 
  **/
  public class JsButton : Div
  {
    protected string _textSrc = null;
    
    /// <summary> Text tlačítka </summary>
    public string Text
    {
      get { return getAtt("value");}
      set { setAtt("value",value); }
    }

    public string textSrc
    {
      get{ return _textSrc;}
      set { 
        _textSrc = value;
        // Text is resolved once, at assignment. A null or empty key leaves the current Text
        // unchanged.
        if (Strings.NotNullOrEmpty(value)) Text = Texts.Get(value);
      }
    }

    /// <summary> Je tlačítko zapnuté </summary>
    public bool Enabled { get; set; }

    /// <summary> Konstruktor </summary>
    public JsButton()
    {
      tag="input";
      noContent=true;
      // A button of this type does not submit the form by itself.
      setAtt("type","button");
      Enabled = true;
    }

    protected override void Render(HtmlTextWriter w)
    {
      if (!Enabled)
      {
        setAtt("disabled","disabled");
        // Disabling is applied at render, so Enabled may change at any point before then.
        CssUtils.AddClass(this, "disabled");
      }
      base.Render(w);
    }
  }
}

namespace Bet.AppBase.UI
{
	public class LnkButton : Span,IPostBackEventHandler
	{
    protected string _textSrc = null;
    
    public string textSrc
    {
      get{ return _textSrc;}
      set { 
        _textSrc = value;
        if (Strings.NotNullOrEmpty(value)) Text = Texts.Get(value);
      }
    }
    
    public event EventHandler Click;

    public void RaisePostBackEvent(string eventArgument)
    {
      if (Click!=null) Click(this, new EventArgs());
    }

    protected override void Render(HtmlTextWriter w)
    {
      removeAtt("onclick");
      // Any onclick set earlier is replaced, so the link always posts back and raises Click. The
      // event argument is ignored.
      setAtt("onclick",this.Page.ClientScript.GetPostBackEventReference(this,null));
      base.Render(w);
    }
	}
}

namespace Bet.AppBase.UI
{
	/// <summary> 
	/// Výběr (select) pro long hodnoty
	/// </summary>
	public class LongSelect : ASelect
	{


		/// <summary> Hodnota zvoleneho itemu </summary>
		public long Value
		{
			get { return Conv.ToLong(SelectedValue); }
			set { 

				// The previous selection is cleared first. Only the first matching item is
				// selected, and with no match nothing stays selected.
				ClearSelection();
				foreach(ListItem li in this.Items)
				{

					if (li.Value==value.ToString())
					{
						li.Selected=true;
						return;
						}
					}

				}
		}
    /// <summary> Přidá nový item(volba) </summary>
    public void AddItem(long value,string text)
    {
      Items.Add(new ListItem(text, value.ToString()));
    }

    /// <summary> Přidá nový item(volba) </summary>
    public void AddItem(int idx,long value, string text)
    {
      Items.Insert(idx, new ListItem(text, value.ToString()));
    }


    protected override void LoadViewState(object savedState)
    {
      base.LoadViewState(savedState);
      // base.LoadViewState runs first so Items are restored before Value searches them.
      if (Page.IsPostBack) Value = Conv.ToLong(Page.Request.Form[ID] , this.Value);
    }

  }//class LongSelect
}//namespace Bet.AppBase.UI


namespace Bet.AppBase.UI
{
  /// <summary>
  /// Kontejner položky, který umožňuje registrovat události a sám registrovat odpovídající kód do IC
  /// </summary>
  public class gRepeaterItem : RepeaterItem, IDataContainer
  {
    /// <summary> Konstruktor </summary>
    public gRepeaterItem(int index, ListItemType itemType, Control container): base(index,itemType) 
    {
      _container = container;
    }
    
    protected Control _container;
    protected int _level;
    protected bool _isExpanded;

    public int level
    {
      get { return _level; }
      set { _level = value; }
    }

    public bool isExpanded
    {
      get { return _isExpanded; }
      set { _isExpanded = value; }
    }

    /// <summary>
    /// Parent reports the container given in the constructor, even for items never added to a
    /// control tree. Template bindings and lookups from throwaway items depend on this.
    /// </summary>
    public override Control Parent
    {
      get
      {
        return _container;
      }
    }

    public override Control NamingContainer
    {
      get
      {
        // A container that is itself a naming container scopes child IDs; otherwise scoping is
        // passed up to that container's own naming container.
        if (_container is INamingContainer)
          return _container;
        else
        return _container.NamingContainer;
      }
    }
  }//class gRepeaterItem
}//namespace Bet.AppBase.UI
namespace Bet.AppBase.UI
{
 using g = System.Collections.Generic;

 /// <summary>
 /// Repeater s podporou seskupování a stromové struktury
 /// V ItemTemplate lze použít elementy RpGroup, RpGroupIcon a RpGroupItem
 /// </summary>
 public class GroupRepeater : Repeater
 {

  protected g::List<IComparable> _groupValues;
  protected g::List<string> _groupIdValues;
  protected g::List<bool> _groupExpanded;
  protected bool _groupStart;
  protected int _itemIndex;
  protected g::List<int> _levels;
  protected g::List<int> _state;
  protected g::List<string> _names;

  protected ITemplate _groupTemplate;
  protected string[] _expandedItems;
  protected GalviRen.Order _dataOrder;
  
  protected const string sep = "^";

  public ITemplate GroupTemplate { get { return _groupTemplate; } set { _groupTemplate = value; } }

  /// <summary>
  /// Seznam kódů expandovaných groupIconu
  /// </summary>
  public string[] ExpandedItems { get{return _expandedItems;} set {_expandedItems = value;}  }

  public Order DataOrder
  {
    get { return _dataOrder; }
    set { _dataOrder = value; }
  }

  /// <summary>
  /// Javascriptový kód vykonaný po změně zaškrknutí checkboxu
  /// </summary>
  public string onChange {get;set;}

  /// <summary>
  /// Javascriptový kód vykonaný po shift-kliknutí na item
  /// </summary>
  public string onShiftSelect{get;set;}
  

  /// <summary>
  /// Konstruktor
  /// </summary>
  public GroupRepeater()
  {
   _groupValues=new g::List<IComparable>();
   _groupIdValues=new g::List<string>();
   _groupExpanded=new g::List<bool>();
   _levels=new g::List<int>();
   _state = new g::List<int>();
   _names = new g::List<string>();
   _itemIndex=0;
   _dataOrder = new Order();
  }


  protected override void CreateChildControls()
  {
    // V této metodě nic neřešíme, protože není znám vstup
  }

  /// <summary>
  /// Naplní obsah
  /// </summary>
  public override void DataBind()
  {
   Controls.Clear();
   // No child controls exist until DataBind. Marking them created stops the framework from
   // rebuilding or clearing the controls produced here.
   ChildControlsCreated=true;
   // All tracking lists are emptied so a repeated bind starts over; otherwise IsGroupStart would
   // compare against values from the previous bind.
   _levels.Clear();
   _state.Clear();
   _names.Clear();
   _groupValues.Clear();
   _groupIdValues.Clear();
   _groupExpanded.Clear();
   _itemIndex=0;
   // A null source leaves the repeater empty and registers no client variables.
   if (DataSource==null) return;

   int groupLevels =  FixDataOrder();

   IEnumerable data=null;
   // A single non-enumerable object is bound as a one-row list.
   if (DataSource is IEnumerable)
    data=(IEnumerable)DataSource;
   else
    data=new object[] {DataSource};

   // The header goes before the first item and separators go between items. With no items, neither
   // header nor footer is written.
   bool headerDone=false;
   foreach(object dataItem in data)
   {
    if (! headerDone) { 
		 WriteSection( ListItemType.Header );
		 headerDone=true;
		} else {
		 WriteSection( ListItemType.Separator );
		}


    if (GroupTemplate!=null)
     WriteGroup(dataItem);
    if (ItemTemplate!=null)
     WriteItem(dataItem,groupLevels);
   }

   if (headerDone)
    WriteSection( ListItemType.Footer );
	 
   // These three arrays are parallel, with one entry per emitted group or item row. Index n
   // matches the row ID suffix from GetId, for example "rep-3".
   JsUtils.RegisterJsVariable(ID + "Alevels", _levels.ToArray());
   JsUtils.RegisterJsVariable(ID + "Astate", _state.ToArray());
   JsUtils.RegisterJsVariable(ID + "Anames", _names.ToArray());

    if (!Strings.IsNullOrEmpty(onChange))
      JsUtils.RegisterJsVariable(ID + "OnChange", onChange);
    if (!Strings.IsNullOrEmpty(onShiftSelect))
      JsUtils.RegisterJsVariable(ID + "OnShiftSelect", onShiftSelect);
	  
	}//DataBind

  /// <summary >
  /// Nastaví uspořádání dat na základě group parametrů
  /// </summary>
  /// <returns>Počet group úrovní</returns>
  protected int FixDataOrder()
  {
    GalviRen.ICol data = null;
    try
    {
      // Sources that are not ICol fail the cast and are left unsorted, so their rows must already
      // arrive in group order.
      data = (GalviRen.ICol)this.DataSource;
    }
    catch (InvalidCastException)
    {
    }

    if (data==null) return GetGroups().Length;

    int groupLevels = 0;
    Order grpOrder = new Order();

    if (GroupTemplate != null)
    {

      gRepeaterItem fakeItem = new gRepeaterItem(0, ListItemType.Item, this);
      // The template is instantiated into a throwaway item only to discover its RpGroup fields.
      // Only top-level controls of exactly this type count, and the same holds in GetGroups.
      GroupTemplate.InstantiateIn(fakeItem);
      
      for (int i = 0; i < fakeItem.Controls.Count; i++)
      {
        
        Type t = fakeItem.Controls[i].GetType();
        if (t == typeof(RpGroup))
        {
          RpGroup grp = (RpGroup)fakeItem.Controls[i];
          // Group fields are sorted ascending ahead of DataOrder, so grouping keys dominate. For
          // example, groups on Country and City plus a DataOrder of Name sort by Country, City,
          // Name.
          grpOrder.Add(grp.groupField, OrderDirection.Asc);
          groupLevels++;
        }
     }
    }
    // Group order prevails over dataOrder
    grpOrder.AddRange(this.DataOrder);
    // Sort data
    this.DataSource = Permutation.GetSortOrder(data, grpOrder).Permute(data);
    return groupLevels;
  }

  /// <summary> Vrátí group elementy z GroupTemplate </summary>
  protected RpGroup[] GetGroups()
  {
    g::List<RpGroup> groups = new g::List<RpGroup>();
    if (GroupTemplate != null)
    {
      gRepeaterItem fakeItem = new gRepeaterItem(0, ListItemType.Item, this);
      GroupTemplate.InstantiateIn(fakeItem);
      for (int i = 0; i < fakeItem.Controls.Count; i++)
      {
        if (fakeItem.Controls[i].GetType() == typeof(RpGroup))
        {
          groups.Add((RpGroup)fakeItem.Controls[i]);
        }
      }
    }
    return groups.ToArray();
  }

  /// <summary> Filtruje data na základě expanded a itemExpanded parametrů </summary>
  public void FilterExpandedOnly()
  {
    g::List<object> filtered = new g::List<object>();

    int groupLevels = FixDataOrder();
    RpGroup[] groups = this.GetGroups();
    
    foreach (object dataItem in (IEnumerable)this.DataSource)
    {

      // test group state and set IsVisible mark
      for (int i = 0; i < groups.Length; i++)
      {
        RpGroup rpg = groups[i];
        if (IsGroupStart(rpg, i, dataItem))
        {
          // The client path of a group joins the id values of levels 0..i with "^", for example
          // "CZ^Prague". ExpandedItems is matched against this form.
          string itemID = string.Join(sep, _groupIdValues.GetRange(0, i + 1).ToArray());
          int expanded = 0;
          // Normal (the default) and Never stay collapsed. ClientSide expands only when its path
          // is listed in ExpandedItems.
          if (rpg.expanded == ExpandType.Allways) expanded = 1;
          if (rpg.expanded == ExpandType.Fixed) expanded = 1;
          if (rpg.expanded == ExpandType.Never) expanded = 0;
          if (rpg.expanded == ExpandType.ClientSide && Arr.Contains(this.ExpandedItems, itemID)) expanded = 1;
          // Called here to record this level's state for deeper levels. The returned visibility is
          // not needed at this point.
          IsVisible(expanded == 1, i);
        }
      }

      // filter expanded item
      if (IsVisible(true, groups.Length)) filtered.Add(dataItem);
    }

    this.DataSource = filtered;
  }

	/// <summary> Zapíše výstup sekce </summary>
  protected void WriteSection(ListItemType typ)
	{
		ITemplate tpl=null;
		if (typ==ListItemType.Header) tpl=HeaderTemplate;
		if (typ==ListItemType.Separator) tpl=SeparatorTemplate;
		if (typ==ListItemType.Footer) tpl=FooterTemplate;
		if (tpl!=null)
		{
      gRepeaterItem ri=new gRepeaterItem(0, typ, this);
			tpl.InstantiateIn(ri);
			// Sections have no data item, so a placeholder 0 is bound.
			ri.DataItem=0;
			ri.DataBind();
			Controls.Add(ri);
		}
	}
	
	/// <summary> Zapíše výstup jednotky grupy </summary>
	protected void WriteGroup(object dataItem)
	{
    gRepeaterItem ri = new gRepeaterItem(0, ListItemType.Item, this);
		ri.DataItem=dataItem;
		GroupTemplate.InstantiateIn(ri);
		ri.DataBind();
		// Only RpGroup controls advance the level, so literal whitespace between them does not
		// shift levels. Any other control type throws.
		int groupLevel=-1;
		for(int i=0; i<ri.Controls.Count ; i++)
		{

			if ( ri.Controls[i].GetType()==typeof(RpGroup) )
			{
				RpGroup rpg=(RpGroup)ri.Controls[i];

        groupLevel++;
        if (IsGroupStart(rpg, groupLevel, dataItem))
        {
          string itemID = string.Join(sep, _groupIdValues.GetRange(0, groupLevel + 1).ToArray());
          int expanded = 0;
          if (rpg.expanded == ExpandType.Allways) expanded = 1;
          if (rpg.expanded == ExpandType.Fixed) expanded = 1;
          if (rpg.expanded == ExpandType.Never) expanded = 0;
          if (rpg.expanded == ExpandType.ClientSide && Arr.Contains(this.ExpandedItems, itemID)) expanded = 1;

          // The group row is hidden when any enclosing group is collapsed; its own state only
          // affects the rows below it.
          if (!IsVisible(expanded == 1, groupLevel)) { CssUtils.AddClass(rpg, "jCollapsedRow"); }

          // Nastaví správné class a id pro GroupIcon
          for (int j = 0; j < rpg.Controls.Count; j++)
          {
            if (rpg.Controls[j].GetType() == typeof(RpGroupIcon))
            {
              RpGroupIcon group = (RpGroupIcon)rpg.Controls[j];
              group.CssClass = group.colapsedClass;
              if (expanded == 1) group.CssClass = group.expandedClass;
              group.ID = GetIconId(_itemIndex);
            }
          }

          // Vytvoří group kontejner (RepeaterItem) a vloží do něej group
				  gRepeaterItem rpi_1 = new gRepeaterItem(_itemIndex, ListItemType.Item, this);
          rpi_1.Controls.Add(rpg);
          rpg.ID = GetId(_itemIndex);
        	Controls.Add(rpi_1);

				  _levels.Add(groupLevel);

          // Update stavu
          if (rpg.expanded == ExpandType.Allways) expanded = 1;
          if (rpg.expanded == ExpandType.Never) expanded = 0;
          // expand = 2  This is fully expanded elem
          if (rpg.expanded == ExpandType.Fixed) { _state.Add(2); _names.Add(""); }
          else { _state.Add(expanded); _names.Add(_groupIdValues[groupLevel]); }

					_itemIndex++;
				} // is group start

			} else if(ri.Controls[i].GetType() != typeof(LiteralControl))
				throw new Exception( String.Format("GroupTemplate can contains only RpGroup control. ({0})",ControlUtils.AspContainer(this)) );
		}//for
	}


   /// <summary> Zapíše výstup jedné položky grupy </summary>
	protected void WriteItem(object dataItem,int level)
	{
    gRepeaterItem ri = new gRepeaterItem(0,ListItemType.Item,this);
		ri.DataItem=dataItem;
		ItemTemplate.InstantiateIn(ri);
		ri.DataBind();
		for(int i=0; i<ri.Controls.Count ; i++)
		{
			// Je toto RpGroupItem?
			if (ri.Controls[i].GetType()==typeof(RpGroupItem))
			{
				RpGroupItem rpg=(RpGroupItem)ri.Controls[i];
			
				// The item's own level is recorded as expanded, so the result depends only on the
				// enclosing groups.
				if ( ! IsVisible(true,level))
				 { CssUtils.AddClass(rpg,"jCollapsedRow"); }
				
 				// Vytvoří group kontejner (RepeaterItem) a vloží do něej group
				gRepeaterItem rpi = new gRepeaterItem(_itemIndex,ListItemType.Item,this);
        rpi.Controls.Add(rpg);
		    rpg.ID = GetId(_itemIndex);
        Controls.Add(rpi);

				string itemID = "";
				if (rpg.idField != null){
				 itemID=Intro.Property(rpg.idField,dataItem);
				}

        _levels.Add(level);
        // Items are always stored with state 2. Their name stays "" when no idField is set.
        _state.Add(2);
				_names.Add(itemID);

				_itemIndex++;
			} else if(ri.Controls[i].GetType() != typeof(LiteralControl))
				throw new Exception( String.Format("ItemTemplate can contains only RpGroupItem control. ({0})",ControlUtils.AspContainer(this)) );

		}//for
	}


	// Vrátí generované ID pro group control
	protected string GetId(int idx)
	{return this.ID+"-"+idx.ToString();}

	// Vrátí ID pro group Icon control. Používá se pro manipulaci na klientovi
	protected string GetIconId(int idx)
	{
		return String.Format("groupIcon-{0}-{1}",ID,idx);
	}

	/// <summary>
	/// Query if 'rpg' is group start. Začátek skupiny se určuje na základě groupValue.
	/// </summary>
	/// <param name="rpg"> The group element. </param>
  /// <param name="groupLevel">Zero-based index of the group level. </param>
	/// <param name="dataItem"> The data item. </param>
	/// <returns>
	///   true if group start, false if not.
	/// </returns>
	internal bool IsGroupStart(RpGroup rpg, int groupLevel, object dataItem)
	{
		// Inicializace GroupValues
		rpg.InitializeGroupValues(dataItem);
    // The flag is reset only at level 0, so callers must test the levels of one data item in
    // ascending order, starting from 0.
    if (groupLevel == 0) _groupStart = false;

		// Vyhodnocení začátku skupiny
		if (_groupValues.Count<=groupLevel)
		 {
			_groupValues.Add(rpg.groupValue);
			_groupIdValues.Add(Conv.ToStringN(rpg.groupIdValue));
			_groupStart = true;
		 }else
       {
         // Once a shallower level has started a group, every deeper level of the same data item
         // also counts as a start. For example, rows (A,x), (A,y), (B,y) give a start only at
         // level 1 for the second row, but starts at both levels for the third, even though y
         // repeats.
         _groupStart =  _groupStart || Comparer.Default.Compare(_groupValues[groupLevel], rpg.groupValue) != 0;
         _groupValues[groupLevel] = rpg.groupValue;
         _groupIdValues[groupLevel] = Conv.ToStringN(rpg.groupIdValue);
       }
   return _groupStart;
	}//IsGroupStart

	/// <summary>
	/// Query if this item is visible - is group expanded.
	/// </summary>
	/// <param name="isExpanded"> true if is expanded.  </param>
	/// <param name="groupLevel"> The group level. </param>
	/// <returns>
	///   true if visible, false if not.
	/// </returns>
	internal bool IsVisible(bool isExpanded, int groupLevel)
	{
    // Appending only keeps list index equal to group level if levels arrive as 0, 1, 2 and so on.
    // The result ignores the level's own state and is true only when every shallower level is
    // expanded, so level 0 is always visible.
    if (_groupExpanded.Count <= groupLevel) _groupExpanded.Add(isExpanded);
    else _groupExpanded[groupLevel] = isExpanded;
    
    bool isParentVisible = true;
    for (int i = 0; i < groupLevel; i++) isParentVisible = isParentVisible && _groupExpanded[i];
    return isParentVisible;

	}//IsVisible

 }//class GroupRepeater
}//namespace Bet.AppBase.UI
namespace Bet.AppBase.UI
{
 internal class RpItemContainer : IDataContainer
 {
   protected RepeaterItem _rpItem;

   public object DataItem { get{return _rpItem.DataItem;} }
   public int ItemIndex { get { return _rpItem.ItemIndex;} }
   
   internal RpItemContainer(RepeaterItem rItem) { _rpItem= rItem; }

   /// <summary> Konverze na Item container </summary>
   public static explicit operator RpItemContainer(RepeaterItem rItem)
   {
     return new RpItemContainer(rItem);
   }
 }//class RpItemContainer
}//namespace Bet.AppBase.UI
namespace Bet.AppBase.UI
{
 public class RpGroup : RpElem
 {
   protected string _groupField = null;
   protected IComparable _groupValue;
   protected string _groupIdField = null;
   protected string _groupIdValue;
   protected ExpandType _expanded=ExpandType.Normal;

   #region Properties

   public string groupField
   {
     get{return _groupField;}
     set {_groupField=value;}
   }

   public string groupIdField
   {
     get { return _groupIdField; }
     set { _groupIdField = value; }
   }

   public ExpandType expanded
   {
     get{return _expanded;}
     set{_expanded=value;}
   }

   // Získá hodnotu groupValue
   internal IComparable groupValue {get{return _groupValue;} }
   internal string groupIdValue { get { return _groupIdValue; } }

   #endregion Properties


   internal void InitializeGroupValues(object dataItem)
   {
    // Without groupField, the previous groupValue is kept. The cast throws when the property value
    // does not implement IComparable.
    if (groupField != null)
    {
      _groupValue = (IComparable)Intro.PropertyObject(groupField, dataItem);
    }
    // The id defaults to the text of groupValue and is replaced only when groupIdField is set.
    _groupIdValue = Convert.ToString(groupValue);
    if (groupIdField!=null)
    {
      _groupIdValue = Intro.Property(groupIdField,dataItem);
    }
   }//InicializeGroupValues

  /// <summary> Konstruktor </summary>
  public RpGroup()
  {
   _defaultTag = "div";
   // Rows need their generated IDs in the markup so client script can address them.
   writeID=true;
  }
 }//class RpGroup
}//namespace Bet.AppBase.UI
namespace Bet.AppBase.UI
{
  public class RpGroupIcon : RpElem
  {
   protected string _colapsedClass;
   protected string _expandedClass;

   #region Properties

   // CssClass vykreslená v HTML ve stavu klapnuto
   internal string colapsedClass
   {
    get{return _colapsedClass;}
    set { _colapsedClass=value;}
   }//colapsedClass

   // CssClass vykreslená v HTML ve stavu rozbaleno
   internal string expandedClass
   {
    get{return _expandedClass;}
    set {_expandedClass=value;}
   }//expandedClass

   #endregion Properties
	
   /// <summary> Konstruktor </summary>
   public RpGroupIcon()
   {
    _defaultTag = "span";
    colapsedClass = "s0";
    expandedClass = "s1";
    writeID=true;
   }
  }//class RpGroupIcon
}//namespace Bet.AppBase.UI
namespace Bet.AppBase.UI
{

  	public class RpGroupItem : RpElem
	{
		protected string _idField;

		public string idField {
			get { return _idField; }
			set { _idField=value; }
		}

		/// <summary> Konstruktor </summary>
		public RpGroupItem()
		{
      _defaultTag = "span";
			writeID=true;
		}
	}//class RpGroupItem

}//namespace Bet.AppBase.UI
namespace Bet.AppBase.UI
{
 /// <summary>
 /// Položka, jejíž text je získán pomocí "introspection" na daný element v datech. 
 /// </summary>
 public abstract class RpItemInternal : Span
 {
   protected string _field=null;
   protected string _method=null;
   protected string _manMethod=null;
   protected bool _allways=false;

   /// <summary>
   /// Jméno položky v datech.
   /// </summary>
   public string Field { get{return _field;} set{_field=value;} }

   /// <summary>
   /// Jméno metody v IC
   /// </summary> 
   public string Method { get{return _method;} set{_method=value;} }

   /// <summary>
   /// Vyplnit i prázdnou hodnotu
   /// </summary>
   public bool Allways { get { return _allways; } set { _allways = value; } }

   public string showWhen { get; set; }

   /// <summary> Konstruktor </summary>
   public RpItemInternal()
   {
    _defaultTag = "span";
   }

   /// <summary> Doplnění názvu modulu </summary>
   protected sealed override void OnDataBinding(EventArgs e)
   {
    object dataItem = null;
    IDataContainer cont = ControlUtils.DataContainer(this);
    if (cont!=null)
    {
      dataItem=cont.DataItem;
    }
    ComposeContent(dataItem);
    // Content is composed before the DataBinding event is raised, so its handlers already see
    // Text.
    base.OnDataBinding(e);
   }//OnDataBinding

    /// <summary> Skládá výsledný obsah </summary>
    /// - zjistí obsah ItemRepeater 
    /// - zformátuje zpracovatelný obsah ItemRepeater 
    /// - spustí metodu zpracování ItemRepeater IC 
    /// - zajistí text pokud není allways nebo je allways
    /// <param name="dataItem">Data ItemRepeater. Pro Repeater je datová hodnota, pro Item kontejner.</param>
    protected virtual void ComposeContent(object dataItem)
    {
     object item = GetContentItem(dataItem);
     FormatContent(item);
     OnShowWhen(dataItem, item);
     OnManipulate(dataItem, item);
     OnAllwaysText();
    }

    /// <summary> Získá odpovídající objekt s iformacemi</summary>
    /// - parsování refistrovaných hodnot nebo 
    /// - spuštění IC metody a automatické předvyplení 
    /// <param name="dataItem">Data ItemRepeater. Pro Repeater je datová hodnota, pro Item kontejner.</param>
    /// <returns>Nalezený objekt</returns>
    protected virtual object GetContentItem(object dataItem)
    {

      object item=null;
      if (dataItem != null)
      {
        try
        {
          // Precedence is: Method first; then an empty Field binds the whole item, unwrapping a
          // ContentContainer; then a named Field; otherwise the markup Text is kept. A null data
          // item yields null.
          if (Method != null && Method != "")
          {
            item = Intro.MethodObject(this.Method, ControlUtils.AspContainer(this), dataItem, this);
          }
          else
          {
            if (Field != null && Field == "")
            {
              if (dataItem is ContentContainer)
              {
                item = ((ContentContainer)(dataItem)).dataItem;
              }
              else
              {
                item = dataItem;
              }
            }
            else  if (Field != null && Field != "") { item = ContentContainer.PropertyObject(Field, dataItem); }
            else { item = Text; }
          }
        }
        catch (IntroException e)
        {
          // The container is appended to the message to identify which template failed.
          throw new IntroException("{0} ({1})", e.Message, ControlUtils.AspContainer(this));
        }
      }

      return item;

    }//GetContentItem 

    /// <summary>
    /// Zformátuje získaný objekt. Defaultně je převeden na text. 
    /// </summary>
    protected virtual void FormatContent (object contentItem)
    {
      this.Text = contentItem == null ? null : contentItem.ToString();
    }

    /// <summary> Zobrazí element na základě parametru showWhen </summary> 
    /// <param name="dataItem">Data ItemRepeater. Pro Repeater je datová hodnota, pro Item kontejner. </param> 
    protected virtual void OnShowWhen(object dataItem, object contentItem)
    {
      if (Strings.IsNullOrEmpty(showWhen)) return;
      Control container = ControlUtils.AspContainer(this);
      // The condition is read from the page or user-control container, not from the data item.
      bool bShow= Conv.ToBool(Intro.PropertyObject(showWhen, container));
      this.Visible = bShow;
    }

    /// <summary> Spustí metodu CI na manipulaci s elementem</summary>
    /// <param name="dataItem">Data ItemRepeater. Pro Repeater je datová hodnota, pro Item kontejner.</param>
    protected void OnManipulate(object dataItem, object contentItem)
    {
     try
     {
      if (ManipulateMethod != null && ManipulateMethod != "")
       {
        Intro.ManipulateMethod(ManipulateMethod, ControlUtils.AspContainer(this), dataItem, this);
       }
     }catch (IntroException e)
     {
       throw new IntroException("{0} ({1})", e.Message, ControlUtils.AspContainer(this));
     }
    }//OnManipulate
		
		// Manipulace prázdnou položkou
		// V potomkovi naimplementován OnManipulate
  protected sealed override void MakeManipulation() { }

 /// <summary> Naplní element textem, pokud je allways </summary>
 protected void OnAllwaysText()
 {
   if (this.Allways)
   {
    // The non-breaking space is set last, after manipulation, so an empty element still renders
    // content whenever Allways is set.
    if (this.Text==null || this.Text=="") this.Text="&nbsp;";
   }
 }


 }//class RpItemInternal
}//namespace Bet.AppBase.UI
