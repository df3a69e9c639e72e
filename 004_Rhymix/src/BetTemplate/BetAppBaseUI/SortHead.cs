using System;
using System.Web;
using System.Web.UI;
using GalviRen;
using JsControls = Bet.AppBase.UI.JsLibs.Controls; 

namespace Bet.AppBase.UI
{
    /// <summary>Ovládací prvek pro datový kontejner pro seřazování datových zdrojů dle hodnot záhlaví tabulky.</summary>
    /// <remarks>
    /// <para><code>
    /// <div runat="server" id="myplace"></div>
    ///
    /// <myplace runat="server">
    ///     <rp>
    ///         <sortHeadSet id="sortHeader" runat="server">
    ///             <tr>
    ///                 <th sortHead field="Name" runat="server">
    ///                 <th sortHead field="Count" runat="server">
    ///             </tr>
    ///         </sortHeadSet>
    ///
    ///         <%# sortHeader.order %>
    ///         <itemTemplate>
    ///         </itemTemplate>
    ///     </rp>
    ///
    ///     <rpPagerTextInfo></rpPagerTextInfo>
    ///     <rpMenu></rpMenu>
    /// </myplace>
    /// <br /><br />
    /// Počet položek: <datasource runat="server" id="itemsCount" expr="myplace.dataSource.Count" ></datasource> <br/>
    /// Strana: <%# pager.info.pageNum+1 %> / <%#pager.info.pagesCount %><br/>
    /// Počet položek celkem: <%# pager.info.itemsCount %> <br />
    /// Položky zakázky od <%# pager.info.itemIndexFirst %> do <%# pager.info.itemIndexLast %>
    /// </code></para>
    /// </remarks>
    public class SortHeadDataContainer : DataContainer, INamingContainer, ISortHeadSet
    {
        /// <summary>Definice tomto předpisu seřazení dat v datovém kontejneru.</summary>
        /// <value>Předpis seřazení dat v datovém kontejneru.</value>
        public Order order
        {
            get
            {
                EnsureOrder();
                return innerOrder;
            }
            set { innerOrder = value; }
        }

        /// <summary>Identifikuje, je-li nastaven předpis řazení</summary>
		public bool orderWasSet
        {
            get
            {
                EnsureOrder();
                return _orderWasSet;
            }
        }

        protected bool _wasLoaded;
        protected bool _orderWasSet;

        protected Order innerOrder
        {
            get
            {
                return (Order)ViewState["order"];
            }
            set {
                ViewState["order"] = value; 
            }
        } //innerOrder

        /// <summary>Identifikátor tohoto prvku. </summary>
        public string sortID
        {
            get
            {
                return ID;
            }
        } //sortID
        
        public SortHeadDataContainer()
        {
            _orderWasSet = false;
        } //ctor

        /// <summary>Zajistí načtení řazení z formuláře bez zajištění, vykreslení control jsLibrary.</summary>
        protected void EnsureOrder()
        {
            if (_wasLoaded) return;

            if (innerOrder == null) innerOrder = new Order();

            string formField = Page.Request.Form[sortID];
            if (formField != null && formField != "")
            {
                innerOrder = SortHeadUtils.CalculateOrder(innerOrder, formField);
                _orderWasSet = true;
            }

            _wasLoaded = true;
        } //EnsureOrder

        protected override void OnPreRender(EventArgs e)
        {
            EnsureOrder();
            JsControls.ControlsMain.Register();
        } //OnPreRender

        /// <summary>Vytvoří formulářovou položku pro jsLibrary.</summary>
        /// <param name="w">Html writter k vykreslení kontrolu.</param>
        protected override void RenderChildren(HtmlTextWriter w)
        {
            w.Write("<input type=\"hidden\" name=\"{0}\" />", sortID);
            base.RenderChildren(w);
        } //RenderChildren
    } //SortHeadDataContainer

    /// <summary>Ovládací prvek DIV s možností zvolit jako vnější item (TH, TD...)</summary>
    public class SortHead : Div, ISortHead
    {
        /// <summary>Název položky pro řazení dle níž se strany vykreslí.</summary>
        public string field { get; set; }

        /// <summary>Počet sloupců, které prvek zabírá.</summary>
        public int colSpan
        {
            get
            {
                return Conv.ToInt(getAtt("colspan"), 1);
            }
            set
            {
                setAtt("colspan", value.ToString());
            }
        } //colSpan
        
        /// <summary> Definuje, kdy by se měl tento prvek zobrazit -
        ///  definuje se jako název property ze zevních konatinerů počínaje Page-em. </summary>
        public string showWhen { get; set; }

        public SortHead()
        {
            _defaultTag = "th"; //TH je defaultní typ...
        } //ctor

        /// <summary>Inicializuje ovládací prvek bez definice vnějšího kontejneru.</summary>
        /// <param name="e">Parametry události.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Visible = true;
        } //OnLoad

        /// <summary>Inicializuje ovládací prvek s určením vnějšího kontejneru.</summary>
        /// <param name="e">Parametry události.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!PageUtils.IsAjax && !PageUtils.omitControlJsLibs)
                JsControls.ControlsMain.Register();

            ISortHeadSet sortCont = SortHeadUtils.GetSortContainer(this);
            if (sortCont == null)
                throw new Exception("SortHead must by placed into SortHeadSet");

            if (!Strings.IsNullOrEmpty(showWhen))
            {
                object ownerProperty = ControlUtils.AspContainer(this);
                bool shW = Conv.ToBool(Intro.PropertyObject(showWhen, ownerProperty));
                Visible = shW;
            }

            onclick += string.Format("BetJs.Controls.Sort('{0}','{1}');", sortCont.sortID, field);

            CssAttribute css = (CssAttribute)CssClass;
            css.Remove("sorder0asc, sorder0desc, sorder1asc, sorder1desc");

            string oCssClass = "";
            if (sortCont.order.Count > 1)
            {
                if (sortCont.order[1].fieldName == field)
                {
                    oCssClass = "sorder1asc";

                    if (sortCont.order[1].direction == OrderDirection.Descending)
                        oCssClass = "sorder1desc";
                }
            }
            if (sortCont.order.Count > 0)
            {
                if (sortCont.order[0].fieldName == field)
                {
                    oCssClass = "sorder0asc";

                    if (sortCont.order[0].direction == OrderDirection.Descending)
                        oCssClass = "sorder0desc";
                }
            }

            css.Add(oCssClass);
            CssClass = css;

            try
            {
                if (ManipulateMethod != null && ManipulateMethod != "")
                    Intro.ManipulateMethod(ManipulateMethod, ControlUtils.AspContainer(this), null, this);
            }
            catch (IntroException ex)
            {
                throw new IntroException("{0} ({1})", ex.Message, ControlUtils.AspContainer(this));
            }
        } //OnPreRender

        protected sealed override void MakeManipulation()
        {
            //nedělá se to tady... - je to unsafe při implementaci do knihoven
        } //MakeManipulation
    } //SortHead

    /// <summary>Ovládací prvek datový kontejner umožňující řazení.</summary>
    public class SortHeadSet : System.Web.UI.Control, INamingContainer, ISortHeadSet
    {
        /// <summary>Definice tomto předpisu seřazení dat v datovém kontejneru.</summary>
        /// <value>Předpis seřazení dat v datovém kontejneru.</value>
        public Order order
        {
            get
            {
                EnsureOrder();
                return innerOrder;
            }
            set
            {
                innerOrder = value;
                _wasSet = true;
            }
        }

        /// <summary>Identifikuje, je-li nastaven předpis řazení</summary>
		public bool orderWasSet
        {
            get
            {
                EnsureOrder();
                return _wasLoaded;
            }
        }

        protected bool _wasSet;
        protected bool _wasLoaded;

        protected Order innerOrder
        {
            get
            {
                return (Order)ViewState["order"];
            }
            set
            {
                ViewState["order"] = value;
            }
        } //innerOrder
        
        /// <summary>Identifikátor tohoto prvku. </summary>
        public string sortID
        {
            get
            {
                return ID;
            }
        } //sortID
        
        public SortHeadSet()
        {
            _wasSet = false;
            _wasLoaded = false;
        } //ctor()

        /// <summary>Zajistí načtení řazení z formuláře bez zajištění, vykreslení control jsLibrary.</summary>
        protected void EnsureOrder()
        {
            if (_wasSet) return; //je-li předpis řazení už nastaven, tak ho nemění

            if (innerOrder == null) innerOrder = new Order();

            string formField = Page.Request.Form[sortID];
            if (formField != null && formField != "") //pokud je nalezen záznam ve formuláři, využije se k sestavení nového řazení
            {
                innerOrder = SortHeadUtils.CalculateOrder(innerOrder, formField);
                _wasLoaded = true;
            }

            _wasSet = true;
        } //EnsureOrder

        public void EnsureOrder(Order oldOrder)
        {
            string formField = Page.Request.Form[sortID];
            if (formField != null && formField != "") //pokud je nalezen záznam ve formuláři, využije se k sestavení nového řazení
            {
                innerOrder = SortHeadUtils.CalculateOrder(oldOrder, formField);
                _wasLoaded = true;
            }
            else
            {
                innerOrder = oldOrder;
            }
            _wasSet = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            EnsureOrder();
            JsControls.ControlsMain.Register();
        } //OnPreRender

        /// <summary>Vytvoří formulářovou položku pro jsLibrary.</summary>
        /// <param name="w">Html writter k vykreslení kontrolu.</param>
        protected override void RenderChildren(HtmlTextWriter w)
        {
            w.Write("<input type=\"hidden\" name=\"{0}\" />", sortID);
            base.RenderChildren(w);
        } //RenderChildren
    } //SortHeadSet

    /// <summary>Statické metody pro práci se seřazování.</summary>
    public class SortHeadUtils
    {
        private SortHeadUtils()
        { } //ctor

        /// <summary>Přepočte aktuální order z formField.</summary>
        /// <param name="currentOrder">Aktuální pořadí.</param>
        /// <param name="field">Textový řetězec definující hodnotu klepnutí na sloupec formuláře.</param>
        public static Order CalculateOrder(Order currentOrder, string field)
        {
            Order newOrder = new Order();

            if (currentOrder.Count > 0)
            {
                if (currentOrder[0].fieldName == field)
                {
                    if (currentOrder[0].direction == OrderDirection.Ascending)
                    {
                        newOrder.Add(field, OrderDirection.Descending);
                        if (currentOrder.Count > 1) newOrder.Add(currentOrder[1].fieldName, currentOrder[1].direction);
                    }
                    else
                    {
                        if (currentOrder[0].direction == OrderDirection.Descending && currentOrder.Count > 1)
                        {
                            newOrder.Add(currentOrder[1].fieldName, currentOrder[1].direction);
                        }
                    }
                    return newOrder;
                }
            }

            newOrder.Add(field, OrderDirection.Ascending);
            if (currentOrder.Count > 0) newOrder.Add(currentOrder[0].fieldName, currentOrder[0].direction);

            return newOrder;
        }

        public static ISortHeadSet GetSortContainer(Control c)
        {
            for (Control x = c.NamingContainer; x != null; x = x.NamingContainer)
            {
                if (x is ISortHeadSet)
                    return (ISortHeadSet)x;
            }
            return null;
        } //GetSortContainer

    } //SortHeadUtils
}
