/*
 * Chooses one of six templates by the number of items in a collection and instantiates it as the
 * control's children in pre-render. The collection name comes from field or its alias collection.
 * A name beginning with "." is resolved against the enclosing container's variable. GetTemplate
 * maps the count to a template with fallbacks, and Coalesce picks the first defined one.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.UI
{
    /// <summary>
    /// Zvoli prostredni sablonu podle poctu prvku prideleneho collection
    /// </summary>
    [ParseChildren(true)]
    public class Count : Control, IContainerable
    {
        /// <summary>
        /// Backs both field and collection, so whichever is set last wins.
        /// </summary>
        protected String _field;

        public ITemplate Count0
        {
            get;
            set;
        }

        public ITemplate Count1
        {
            get;
            set;
        }

        public ITemplate Count2
        {
            get;
            set;
        }

        public ITemplate Count3
        {
            get;
            set;
        }

        public ITemplate Count4
        {
            get;
            set;
        }

        public ITemplate Count5
        {
            get;
            set;
        }

        public String container
        {
            get;
            set;
        }

        /// <summary>
        /// Nazev pole kolekce 
        /// </summary>
        public String field
        {
            get
            {
                return _field;
            }
            set
            {
                _field = value;
            }
        }

        public String collection
        {
            get
            {
                return _field;
            }
            set
            {
                _field = value;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            Boolean ok = false;

            int recordsCount = 0;



            // A missing name throws before any lookup.
            if (_field == null || _field == "")
                throw new CmsException("Control Count: Control must have specified argument collection. ({0})", ControlUtils.AspContainer(this));

            if (!ok)
            {

                Collection coll = null;


                //nalezeni kontejneru
                String vbname = _field;

                // A relative name gets the container variable's name prefixed; Error mode throws
                // if there is no container.
                if (_field.StartsWith("."))
                {
                    vbname = ControlUtils.GetContainerVarName(this, NotFoundMode.Error) + _field;
                }


                // A name error is swallowed here and reported at the check below as a
                // Count-specific error. A null collection without an error leaves the count at 0,
                // which selects Count0.
                try
                {
                    coll = Collection.Get(LangControlUtils.GetLangForControl(this), vbname);
                    ok = true;
                }

                catch (CmsVariableNameException)
                {
                }

                if (coll != null)
                {

                    recordsCount = coll.Count;
                }

            }

            if (!ok)
                throw new CmsVariableNameException("Control Count: Wrong collection name *{0}* ({1})", _field, ControlUtils.AspContainer(this));

            ITemplate templ;

            templ = GetTemplate(recordsCount);


            // A null template leaves the control with no children, so nothing is rendered.
            if (templ != null)
                templ.InstantiateIn(this);
        }


        /// <summary>
        /// Counts 0 and 1 have no fallback. Count 2 tries Count2, Count5, Count1. Counts 3 and 4
        /// try their own template, then Count2, Count5, Count1. Above 4 it tries Count5, Count2,
        /// Count1. For example, 7 items with only Count1 and Count2 defined select Count2. Negative
        /// counts return null.
        /// </summary>
        protected ITemplate GetTemplate(int count)
        {
            if (count == 0)
                return Count0;

            if (count == 1)
                return Count1;

            if (count == 2)
                return Coalesce(Count2, Count5, Count1);

            if (count == 3)
                return Coalesce(Count3, Count2, Count5, Count1);

            if (count == 4)
                return Coalesce(Count4, Count2, Count5, Count1);

            if (count > 4)
                return Coalesce(Count5, Count2, Count1);


            return null;
        }

        /// <summary>
        /// Returns the first non-null template in argument order, or null if all are null.
        /// </summary>
        protected ITemplate Coalesce(params ITemplate[] temps)
        {
            foreach (ITemplate t in temps)
                if (t != null)
                    return t;
            return null;
        }


    }
}
