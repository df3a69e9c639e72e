/*
 * Abstract repeater base that binds its items exactly once, either on an explicit DataBind or
 * SimpleDataBind call or at PreRender. Binding clears the child controls, gets data from the
 * subclass's PopulateDataSource (SimpleDataBind keeps the DataSource already assigned), wraps a
 * single non-enumerable object into a one-element list, and passes the sequence to the subclass's
 * CreateItems, which emits items through WriteItem. The helpers turn the `source` string into
 * collections. ApplyPager cuts a collection down to a pager window or a fixed count, and GetCount
 * counts items. Each emitted item is a RepeaterItemExt that reports the repeater as its Parent.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


using GalviRen;
using Bet.AppBase;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI {
    //******************************************************************

    public abstract class BaseRepeater : System.Web.UI.WebControls.Repeater, IContainerable
    {

        //##################################################################
        // objekt
        //##################################################################
        // construktor
        public BaseRepeater() {
            // Created up front so the `order` getter has an object to stringify before any value
            // is assigned.
            _order = new Order();
            // Bind guard: InternalDataBind sets it only after CreateItems has finished, so an
            // exception or a null DataSource leaves the control unbound.
            _isBinded = false;
        }

        //##################################################################
        // properties
        //##################################################################
        // ziskavanie dat

        protected string _source;
        protected Order _order;
        // template pre Composite control
        public ITemplate NoContentTemplate {
            get { return _noContentTemplate; }
            set { _noContentTemplate = value; }
        }
        protected Boolean _isBinded;
        protected ITemplate _noContentTemplate;

        // templates
        public ITemplate Header {
            get { return HeaderTemplate; }
            set { HeaderTemplate = value; }
        }
        public ITemplate Item {
            get { return ItemTemplate; }
            set { ItemTemplate = value; }
        }
        public ITemplate AltItem {
            get { return AlternatingItemTemplate; }
            set { AlternatingItemTemplate = value; }
        }
        public ITemplate Separator {
            get { return SeparatorTemplate; }
            set { SeparatorTemplate = value; }
        }
        public ITemplate Footer {
            get { return FooterTemplate; }
            set { FooterTemplate = value; }
        }
        public ITemplate NoContent {
            get { return NoContentTemplate; }
            set { NoContentTemplate = value; }
        }

        // parametre
        public string source {
            get { return _source; }
            set { _source = value; }
        }
        public string order {
            get { return _order.ToString(); }
            // The string goes through Order's explicit conversion, and the getter returns Order's
            // string form, so the two need not match character for character.
            set { _order = (Order)value; }
        }
        /// <summary>
        /// Container name used by GetRestrictValue when no other container is given, and in
        /// EnsureSourceName's error message.
        /// </summary>
        public string container { get; set; }

        //##################################################################
        // override
        //##################################################################

        public abstract Object PopulateDataSource();
        /// <summary>
        /// Called only with a non-null sequence, and at most once per control because of the bind
        /// guard.
        /// </summary>
        protected abstract void CreateItems(IEnumerable source);

        //******************************************************************
        // bind Repeater,  diky inicializacii pred OnPreRender,  
        // bude mozne template databinding zavolat este v metode prerender (ListView)

        protected override void CreateChildControls()
        {
            //do nothing
        }

        /// <summary>
        /// Base PreRender runs first, then binding happens only if nobody has bound yet, so a page
        /// that never calls DataBind still gets its items.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!_isBinded) DataBind();
        }

        //******************************************************************

        public override void DataBind()
        {
            // Does not call Repeater.DataBind; data always comes from PopulateDataSource.
            InternalDataBind(false);
        }

        public void SimpleDataBind()
        {
            // For callers that have set DataSource themselves; PopulateDataSource is skipped.
            InternalDataBind(true);
        }

        private void InternalDataBind(bool asSimple)
        {
            // bind iba raz
            if (_isBinded) return;
            // Marking children as created makes EnsureChildControls skip CreateChildControls, so
            // only the items built below stay in Controls.
            Controls.Clear();
            ChildControlsCreated = true;
            if (! asSimple) DataSource = PopulateDataSource();
            // Returns without setting the guard and writes nothing, not even NoContent, so a later
            // DataBind or PreRender tries again.
            if (DataSource == null)
            {
                return;
            }
            IEnumerable source = null;
            // Any IEnumerable, a string included, is passed on unchanged.
            if (DataSource is IEnumerable)
            {
                source = (IEnumerable)DataSource;
            }
            else
            {
                // A single object, such as one record, becomes a one-row list so CreateItems
                // handles both cases the same way.
                source = new ArrayList();
                ((ArrayList)source).Add(DataSource);
            }

            CreateItems(source);
            _isBinded = true;
        }

        //******************************************************************
        // pomocne pre prehladnost

        private string EnsureSourceName() 
        {
            // An empty or missing source is a configuration error and throws, with the enclosing
            // ASP container in the message.
            if (source == null || source == "")
            {
                throw new CmsArgumentException("Source of SimpleRepeater is not defined. ({0})", Bet.AppBase.UI.ControlUtils.AspContainer(this));
            }

            string containerName = "";
            // Relative source: with container variable "news", ".items" resolves to "news.items".
            // An absolute source gets an empty prefix and is used as written.
            if (source.StartsWith("."))
            {
                containerName = ControlUtils.GetContainerVarName(this, NotFoundMode.ReturnNull);
                if (containerName == null)
                {
                    Control thisCont = Bet.AppBase.UI.ControlUtils.AspContainer(this);
                    // The message depends on whether an explicit `container` was set.
                    if (container != null && container != "")
                    {
                        throw new CmsArgumentException("Container named *{0}* not exists or Repeater control must be placed into this container ({1}).", container, thisCont);
                    }
                    else
                    {
                        throw new CmsArgumentException("Repater with relative source *{0}* must be placed into Container or Repeater control ({1}).", source, thisCont);
                    }
                }
            }
            return containerName;
        }

        protected IPageableCol GetSource()
        {
            return GetSource(null, null);
        }

        protected virtual IPageableCol GetSource(string restrictField, int[] restrictIds)
        {
            string cntName = EnsureSourceName();

            IPageableCol col;
            // A comma-separated source loads each trimmed name into a VariableList. The prefix
            // comes from the leading "." of the whole string, so ".a, .b" in container "x" gives
            // "x.a" and "x.b".
            if (source.IndexOf(",") == -1)
            {
                string name = cntName + source;
                try
                {
                    col = Collection.Get(LangControlUtils.GetLangForControl(this), name, restrictField, restrictIds);
                }
                catch (CmsVariableNameException cne)
                {
                    // Rethrown with the repeater's location appended to the original message,
                    // keeping the original as inner exception.
                    throw new CmsVariableNameException(cne, "{0} (Repeater in {1})", cne.Message, Bet.AppBase.UI.ControlUtils.AspContainer(this));
                }
            }
            else
            {
                VariableList vlst = new VariableList();
                foreach (string src in source.Split(','))
                {
					string name = cntName + src.Trim();
                    try
                    {
                        vlst.Add(Collection.Get(LangControlUtils.GetLangForControl(this), name, restrictField, restrictIds));
                    }
                    catch (CmsVariableNameException cne)
                    {
                        throw new CmsVariableNameException(cne, "{0} (Repeater in {1})", cne.Message, Bet.AppBase.UI.ControlUtils.AspContainer(this));
                    }
                }
                return vlst;
            }

            return col;
        }


        //******************************************************************
        protected Collection GetTreeSource() 
        {
            // Same name resolution as GetSource, but with no comma splitting and no restriction,
            // loaded as a tree.
            string name = EnsureSourceName() + source;
			Collection treeCol = null;
            try
            {
                treeCol = Collection.GetTree(LangControlUtils.GetLangForControl(this), name);
            }
            catch (CmsVariableNameException cne)
            {
                throw new CmsVariableNameException(cne, "{0} (Repeater in {1})", cne.Message, Bet.AppBase.UI.ControlUtils.AspContainer(this));
            }

            return treeCol;
        }

        //******************************************************************

        protected int GetRestrictValue(string restrictField, string restrictContainer)
        {
            // Stays -1 when no restrictField is given; otherwise it is the id of the container
            // variable.
            int id = -1;
            if (restrictField != null)
            {
                // An explicit restrictContainer wins; otherwise the control's own `container`
                // property is used, which may be null.
                string cont = (restrictContainer == null) ? container : restrictContainer;
                try
                {
                    Variable var = ControlUtils.GetContainerVariable(this, cont, NotFoundMode.ThrowException);
                    id = var.id;
                }
                catch (CmsArgumentException)
                {
                    Control thisCont = Bet.AppBase.UI.ControlUtils.AspContainer(this);
                    // Both lookup failures become a CmsArgumentException, worded by whether a
                    // container was named explicitly.
                    if (restrictContainer == null)
                    {
                        throw new CmsArgumentException("Repeater with specified restrictField must be placed in Container ({0}).", thisCont);
                    }
                    else
                    {
                        throw new CmsArgumentException("Repeater: restrictField refers to non-existing container ({0}).", thisCont);
                    }
                }
            }
            return id;
        }

        //******************************************************************
        protected IPageableCol ApplyPager(IPageableCol col)
        {
            // Count 0 means no fixed limit, so only a pager can trim.
            return ApplyPager(col, 0);
        }

        protected IPageableCol ApplyPager(IPageableCol col, int count)
        {
            if (col == null) return col;
            // The pager is looked up by this control's ID, and when found it takes priority over
            // `count`.
            IPager pager = ControlUtils.GetPager(ID);

            if (pager != null)
            {
                // With 35 items, startIdx 10 and endIdx 20, the result is GetRangePC(10, 10).
                pager.Initialize(col.Count);
                col = col.GetRangePC(pager.startIdx, pager.endIdx - pager.startIdx);
            }
            else if (count > 0 && count < col.Count)
            {
                col = col.GetRangePC(0, count);
            }
            return col;
        }

        //******************************************************************
        protected int GetCount(IEnumerable source)
        {
            return GetCount(source, true);
        }

        protected int GetCount(IEnumerable source, bool enumerate)
        {
            // -1 means unknown. The known collection types are checked in order, and walking the
            // sequence happens only when `enumerate` is true.
            int count = -1;
            if (source is ICol)
            {
                count = ((ICol)source).Count;
            }
            else if (source is IPageableCol)
            {
                count = ((IPageableCol)source).Count;
            }
            else if (source is ICollection)
            {
                count = ((ICollection)source).Count;
            }
            else if (enumerate)
            {
                count = 0;
                foreach (object obj in source)
                {
                    Type t = obj.GetType();
                    count++;
                }
            }
            return count;
        }

        //******************************************************************
        protected bool WriteItem (ListItemType typ, ITemplate tpl, object dataItem, int idx)
        {
            // Returns whether anything was emitted; a null template writes nothing.
            if (tpl != null)
            {
                RepeaterItemExt item = new RepeaterItemExt(idx, typ, this);

                // A null data item becomes the boxed integer 0 before binding.
                if (dataItem == null) dataItem = 0;
                item.DataItem = dataItem;

                // and instantiate it
                tpl.InstantiateIn(item);
                // Instantiate, bind, then add: binding runs after the template controls exist, so
                // their expressions see DataItem.
                item.DataBind();
                Controls.Add(item);
            }
            return (tpl != null);
        }

        protected bool WriteItem(ListItemType typ, ITemplate tpl)
        {
            // Index -1 marks items that are not data rows.
            return WriteItem(typ, tpl, null, -1);
        }

        //******************************************************************
        protected ITemplate Coalesce(ITemplate t1, ITemplate t2)
        {
            // Returns the first non-null template, so earlier arguments take precedence.
            if (t1 != null) return t1;
            return t2;
        }

        
    //******************************************************************
    }

    //******************************************************************

    internal class RepeaterItemExt : RepeaterItem, IDataContainer
    {
        /// <summary>
        /// The repeater that created this item.
        /// </summary>
        protected Control _container;
        public RepeaterItemExt(int index, ListItemType itemType, Control container) : base (index, itemType)
        {
            _container = container;
        }

        /// <summary>
        /// Reports the owning repeater as parent, whatever the item's actual place in the tree.
        /// </summary>
        public override Control Parent
        {
            get {
                return _container;
            }
        }

        public override Control NamingContainer
        {
            get 
            { 
                // The repeater itself when it is a naming container; otherwise that repeater's own
                // naming container.
                if (_container is INamingContainer) return _container;
                return _container.NamingContainer;
            }
        }
    }

}
