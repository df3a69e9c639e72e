/*
 * Helps data-bound controls find the Variable of their enclosing container and expand field names
 * relative to it. It also keeps a per-request pager registry and supplies diagnostic helpers. The
 * container lookup climbs the NamingContainer chain to the nearest IContainer, or RepeaterItem
 * bound to a Variable, whose ID matches. GetFieldName and GetField build on that lookup to expand
 * names beginning with "." into full paths. Pagers are held in HttpContext.Current.Items under
 * CX.Pagers, so the registry lives for one request. GetPager finds only pagers registered earlier
 * in that request.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Bet.AppBase.UI;
using GalviRen;
using Bet.AppBase;
using System.Web.UI.Design;
using CX = Bet.JellyPot.Cx;

namespace Bet.JellyPot.UI
{
    public static class ControlUtils
    {

        /// <summary>
        /// Returns null when no variable is found; that can happen only in a mode other than Error,
        /// because Error throws.
        /// </summary>
        public static string GetContainerVarName(IContainerable c, NotFoundMode mode = NotFoundMode.Error)
        {
            Variable v = ControlUtils.GetContainerVariable(c, mode);

            if (v == null)
                return null;

            return v.name;
        }


        /// <summary>
        /// These overloads default the container name to c.container, the mode to Error and the
        /// extra message to none.
        /// </summary>
        public static Variable GetContainerVariable(this IContainerable c)
        {
            return GetContainerVariable(c, c.container, NotFoundMode.Error, null);
        }

        public static Variable GetContainerVariable(this IContainerable c, NotFoundMode mode)
        {
            return GetContainerVariable(c, c.container, mode, null);
        }


        public static Variable GetContainerVariable(this IContainerable c, String containerName, NotFoundMode mode)
        {
            return GetContainerVariable(c, containerName, mode, null);
        }

        public static Variable GetContainerVariable(this IContainerable c, String containerName, NotFoundMode mode, String errMsg)
        {

            // n[0] is matched against container IDs. n[1] is a remainder that is appended to the
            // found variable's name. A null container name is treated as empty.
            String[] n = PathUtils.SplitFirstF(containerName == null ? "" : containerName);

            // If any dot-separated part of the remainder is exactly "none", lookup is switched off
            // and null is returned, even in Error mode.
            if (n[1] != "")
                foreach (String s in Strings.Split_ext(n[1], "."))
                    if (s == "none")
                        return null;


            // The search starts at the control's own naming container and moves outward, so the
            // nearest matching container wins.
            Control xx = c.NamingContainer;
            Variable res = null;

            while (xx != null)
            {
                if (xx is IContainer)
                {
                    IContainer tm = (IContainer)xx;
                    // An empty n[0] accepts the first container met. Otherwise the ID must match,
                    // ignoring case.
                    if (n[0] == "" || (Conv.ToStringN(tm.ID).ToLower() == n[0].ToLower()))
                    {
                        res = tm.ContainerVariable;
                        break;
                    }
                }

                // A repeater item qualifies only when its DataItem is a Variable. The name checked
                // is that of the item's naming container, not the item's own ID.
                if (xx is RepeaterItem && ((RepeaterItem)xx).DataItem is Variable)
                {
                    RepeaterItem ri = (RepeaterItem)xx;
                    if (n[0] == "" || Conv.ToStringN(ri.NamingContainer.ID).ToLower() == n[0].ToLower())
                    {
                        res = (Variable)ri.DataItem;
                        break;
                    }
                }

                xx = xx.NamingContainer;
            }


            // In Error mode a miss throws. The message differs depending on whether a specific
            // container name was requested.
            if (res == null && mode == NotFoundMode.Error)
            {
                if (errMsg != null)
                    errMsg += " ";
                if (n[0] == null || n[0] == "")
                    throw new CmsArgumentException(
                        "Control {1} není umístěn v žádném Containeru. {0}({2})",
                        errMsg, c.GetType().Name,
                        AspContainer(c));
                throw new CmsArgumentException(
                    "Control {1} není umístěn v požadovaném Containeru *{2}*. {0}({3})",
                    errMsg, c.GetType().Name,
                    n[0], AspContainer(c));
            }

            // The remainder is joined to the found variable's name and looked up again, giving a
            // nested variable below the container's one.
            if (n[1] != "")
            {
                res = Variable.Get(PathUtils.JoinVF(res.name, n[1]));
            }

            return res;
        }


        /// <summary>
        /// Nazev pole, zkraceny .nazev by byl nahrazen container prom.
        /// </summary>

        public static string GetFieldName(IContainerable c, string fName)
        {
            String ss = "";

            // Relative names get the container variable name prefixed; for example, container
            // "news" and ".title" give "news.title". Other names are returned as given. A missing
            // container throws, and the message depends on whether a container attribute was set.
            if (fName.StartsWith("."))
            {
                String v = GetContainerVarName(c, NotFoundMode.Ignore);
                if (v == null)
                {
                    if ((c.container != null) && (c.container != ""))
                        throw new CmsArgumentException("Container named *{0}* not exists or {2} must be placed into this container ({1}).", c.container, AspContainer(c), ControlName(c));
                    else
                        throw new CmsArgumentException("{2} with relative field *{0}* must be placed into Container or Repeater control ({1}).", fName, AspContainer(c), ControlName(c));
                }
                ss = v + fName;
            }
            else
                ss = fName;

            return ss;
        }

        /// <summary>
        /// Vrati popisovac pole, u reference fName se plna cesta nemeni
        /// </summary>
        public static IField GetField(this IContainerable c, String fName)
        {

            String fn = fName;
            // res starts as the empty field, so an empty type at the check below means no direct
            // field was found yet.
            IField res = Field.EmptyField;

            if (fn.StartsWith("."))
            {
                Variable vc = GetContainerVariable(c, NotFoundMode.Ignore);

                if (vc == null)
                {
                    if ((c.container != null) && (c.container != ""))
                        throw new CmsArgumentException("Container named *{0}* not exists or {2} must be placed into this container ({1}).", c.container, AspContainer(c), ControlName(c));
                    else
                        throw new CmsArgumentException("{2} with relative field *{0}* must be placed into Container or Repeater control ({1}).", fn, AspContainer(c), ControlName(c));
                }

                int tt = fn.IndexOf(".", 1);
                // A single-level relative name such as ".title" is read straight from the
                // container variable. A deeper one such as ".author.name" becomes
                // "news.author.name" and is resolved as a full path below.
                if (tt == -1)
                {
                    try
                    {
                        res = vc.GetField(Strings.Substring_ext(fn, 1));
                    }
                    catch (CmsVariableNameException ex)
                    {
                        // Name errors are rethrown wrapped with the control name, its page
                        // container and the original field name, so the markup can be located.
                        throw new CmsVariableNameException(ex, "{0} (Control {1} in {2}, field={3}, ex159)", ex.Message, ControlName(c), AspContainer(c), fName);
                    }
                }
                else
                    fn = vc.name + fn;
            }

            if (res.Type.isEmptyType)
            {
                try
                {
                    res = Variable.GetVarField(fn);
                }
                catch (CmsVariableNameException ex)
                {
                    throw new CmsVariableNameException(ex, "{0} (Control {1} in {2}, field={3}, ex183)", ex.Message, ControlName(c), AspContainer(c), fName);
                }
            }

            return res;
        }


        #region Pager 

        /// <summary>
        /// Creates the registry on first use in the request. Returns the pager's index in
        /// registration order.
        /// </summary>
        internal static int RegisterPager(IPager pg)
        {
            PagerRegistry pr = (PagerRegistry)HttpContext.Current.Items[CX.Pagers];

            if (pr == null)
            {
                pr = new PagerRegistry();
                HttpContext.Current.Items[CX.Pagers] = pr;
            }

            int res = pr.RegisterPager(pg);


            return res;
        }

        /// <summary>
        /// A pager named for the repeater wins. If none matches, or repeaterID is empty, the next
        /// unclaimed anonymous pager is handed out. Returns null when nothing was registered this
        /// request.
        /// </summary>
        internal static IPager GetPager(string repeaterID)
        {
            PagerRegistry pr = (PagerRegistry)HttpContext.Current.Items[CX.Pagers];

            if (pr == null)
                return null;

            IPager res = null;

            if (!Strings.IsNullOrEmpty(repeaterID))
                res = pr.GetNamedPager(repeaterID);

            if (res == null)
                res = pr.GetAnonymousPager();

            return res;

        }

        #endregion


        #region Various

        /// <summary>
        /// Nastavi atribut class controlu podle hodnoty result.
        /// true - odstrani class badInput, false - prida ji
        /// </summary>
        public static Boolean MarkAsValid(Input c, Boolean result)
        {
            ((Div)c).CssClass = MarkAsValid(((Div)c).CssClass, result);
            // Adds the badInput class when result is false and removes it when result is true.
            // Returns result unchanged.
            return result;
        }

        private static String MarkAsValid(String style, Boolean result)
        {
            // The class string is converted to a CssAttribute so the single class can be added or
            // removed, and then it is turned back into a string.
            CssAttribute st = (CssAttribute)style;


            String x = "badInput";

            if (result)
            {
                st.Remove(x);

            }
            else
            {
                st.Add(x);

            }


            return st.GetValue();
        }

        #endregion Various


        #region Diag

        /// <summary>
        /// Returns null for objects that are not Controls; otherwise it defers to the AppBase
        /// version.
        /// </summary>
        internal static Control AspContainer(this Object c)
        {
            Control res = null;

            if (c is Control)
                res = Bet.AppBase.UI.ControlUtils.AspContainer((Control)c);

            return res;
        }

        /// <summary>
        /// Reports EmailForms.Item with its qualifier and every other type by its bare name.
        /// </summary>
        internal static String ControlName(IContainerable c)
        {
            if (c is EmailForms.Item)
                return "EmailForms.Item";

            return c.GetType().Name;
        }

        #endregion

        /// <summary>
        /// Keeps two parallel lists. _usedPagers[i] is true when pager i has a forRepeater name or
        /// has already been handed out as anonymous.
        /// </summary>
        private class PagerRegistry
        {
            List<IPager> _pagers;
            List<bool> _usedPagers;

            public PagerRegistry()
            {
                _pagers = new List<IPager>();
                _usedPagers = new List<bool>();
            }

            public int RegisterPager(IPager pager)
            {
                bool b = Strings.IsNullOrEmpty(pager.forRepeater);

                _pagers.Add(pager);
                // Named pagers are marked used at once, so GetAnonymousPager never returns them.
                _usedPagers.Add(!b);

                return _pagers.Count - 1;
            }

            public IPager GetNamedPager(string repeaterID)
            {
                foreach (var p in _pagers)
                {
                    // The match is case-sensitive, and the first registered pager wins when names
                    // repeat.
                    if (Strings.Compare(p.forRepeater, repeaterID, Case.Senzitive))
                        return p;
                }

                return null;
            }

            public IPager GetAnonymousPager()
            {
                // Each anonymous pager is handed out once, in registration order. For example,
                // with anonymous pagers at indexes 0 and 2 and a named one at 1, successive calls
                // return 0, then 2, then null.
                for (int i = 0; i < _usedPagers.Count; i++)
                {
                    if (!_usedPagers[i])
                    {
                        _usedPagers[i] = true;
                        return _pagers[i];
                    }
                }

                return null;
            }
        }

    }
}
