/*
 * Decides whether the current user may see a secured control, from its visibleFor and hiddenFor
 * settings. Each setting becomes an array of group names. It comes either from a literal
 * comma-separated list or, when it contains a dot, from a field. A Bool field maps to the Anybody
 * group or to no groups, and any other field must hold user groups. Glob.User.HaveRights then
 * weighs the visible groups against the hidden ones. A per-request list of SecurePage controls
 * lets GetParentSecureControls return them together with a control's secured ancestors.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using Bet.AppBase;
using GalviRen;
using CX = Bet.JellyPot.Cx;
using System.Collections.Generic;

namespace Bet.JellyPot.UI
{
    static class SecureControlUtils
    {


        /// <summary>
        /// Starts with Language.Empty; for a field setting, GetGroupNames switches to the control's
        /// own language.
        /// </summary>
        internal static bool VyhodnotPrava(ISecureConteinerableControl c)
        {
            string[] hf = GetGroupNames(Language.Empty, c, SecAttribute.hiddenFor, null);
            string[] vf = GetGroupNames(Language.Empty, c, SecAttribute.visibleFor, null);
            return Glob.User.HaveRights(vf, hf);
        }

        /// <summary>
        /// Relative field names are resolved against v, using the given language.
        /// </summary>
        internal static bool VyhodnotPrava(Language lang, ISecureControl c, Variable v)
        {
            string[] hf = GetGroupNames(lang, c, SecAttribute.hiddenFor, v);
            string[] vf = GetGroupNames(lang, c, SecAttribute.visibleFor, v);
            return Glob.User.HaveRights(vf, hf);
        }


        enum SecAttribute
        {
            visibleFor,
            hiddenFor
        }

        private static string[] GetGroupNames(Language lang, ISecureControl c, SecAttribute att, Variable v)
        {
            string src = null;

            if (att == SecAttribute.hiddenFor)
                src = c.hiddenFor;
            else if (att == SecAttribute.visibleFor)
                src = c.visibleFor;

            string[] res = null;

            // A dot marks a field reference, such as ".isPrivate" or "page.groups". Without one
            // the value is a list such as "admins, editors".
            if (src != null && src.IndexOf(".") > -1)
            {

                IField fx;
                // Container-aware controls without v resolve the field through
                // ControlUtils.GetField. Otherwise a relative name is prefixed with v.name.
                if (c is ISecureConteinerableControl && v == null)
                {
                    fx = ControlUtils.GetField((ISecureConteinerableControl)c, src);
                    lang = LangControlUtils.GetLang((ISecureConteinerableControl)c);
                }
                else
                {
                    string tmp = src;

                    if (Strings.StartsWith_ext(src, "."))
                        tmp = v.name + src;

                    fx = Variable.GetVarField(tmp);

                }

                if (fx.Type.typeName == CmsFieldTypeName.Bool)
                {
                    // A true hiddenFor value yields the Anybody group, and a false visibleFor
                    // value yields an empty array. The other two combinations leave res null.
                    bool b = (bool)fx.RealValue(lang);

                    if (b && att == SecAttribute.hiddenFor)
                        res = new string[] { SysUserGroup.Anybody.name };

                    if (!b && att == SecAttribute.visibleFor)
                        res = new string[0];
                }

                else
                {
                    try
                    {
                        res = SecureUtils.GetUserGroupsInField(lang, fx);
                    }
                    catch (CmsArgumentException)
                    {
                        // A SecureRule with skipValidation swallows the error and leaves res null.
                        bool skip = (c is SecureRule) && ((SecureRule)c).skipValidation;
                        if (!skip)
                        {
                            throw (new CmsException("Control {0}, atribut {1} musi odkazovat na pole typu UserGroups. ({2})",
                            c.GetType().Name,
                            att,
                            ControlUtils.AspContainer(c)
                            ));
                        }
                    }
                }
            }
            else
            {
                res = Strings.SplitAndTrim(src, ",");

                // Only DebugWeb checks the listed names against defined groups and reports every
                // undefined one.
                if (Glob.runMode == RunMode.DebugWeb)
                {
                    string[] undef = UserGroup.IsGroupsDefined(res);
                    if (undef.Length > 0)
                    {
                        throw (
                            new CmsException("Control {0}, atribut {1} odkazuje na nedefinované skupiny. {2} ({3})",
                            c.GetType().Name,
                            att,
                            String.Join(", ", undef),
                            ControlUtils.AspContainer(c)
                            )
                          );
                    }
                }
            }

            return res;


        }

        #region SecurePage Support

        /// <summary>
        /// Creates the per-request list on first use and appends in call order.
        /// </summary>
        internal static void RegisterSecurePage(SecurePage c)
        {
            var controls = (List<SecurePage>)HttpContext.Current.Items[CX.SecureControls];
            if (controls == null)
            {
                controls = new List<SecurePage>();
                HttpContext.Current.Items[CX.SecureControls] = controls;
            }
            controls.Add(c);
        }

        /// <summary>
        /// Registered SecurePage controls come first. They are followed by c itself and its
        /// ancestors, nearest first, when they implement ISecureControl or ISecureItemsControl.
        /// </summary>
        internal static Control[] GetParentSecureControls(Control c)
        {
            List<Control> sp = new List<Control>();

            var controls = (List<SecurePage>)HttpContext.Current.Items[CX.SecureControls];
            if (controls != null)
            {
                sp.AddRange(controls);
            }



            for (Control cc = c; cc != null; cc = cc.Parent)
            {
                if (cc is ISecureControl)
                    sp.Add(cc);
                else if (cc is ISecureItemsControl)
                    sp.Add(cc);

            }

            return sp.ToArray();
        }

        #endregion
    }
}
