/*
 * Combines master-page style regions and contents for one request. Region controls register under
 * their lowercased ID in a dictionary, and Content controls register in a list; both are kept in
 * HttpContext.Current.Items. The first Content registration hooks Page.Init. At that point
 * BindContents places each Content into the Region whose ID matches its forRegion without regard
 * to case. After successful binding both collections are removed, so CheckContents, which acts
 * only in DebugWeb, throws only if contents are still waiting when it runs.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Security.Principal;
using Bet.AppBase;
using GalviRen;
using Bet.AppBase.UI;
using CX = Bet.JellyPot.Cx;
using System.Web.UI.WebControls;
using System.Collections.Generic;

namespace Bet.JellyPot.UI
{
    public class MastersUtils
    {
        private MastersUtils()
        {
        }

        #region Masters Support

        public static void RegisterRegion(Region c)
        {
            // IDs are compared without regard to case, so "Main" and "main" count as duplicates
            // and the second one throws.
            String idLow = c.ID.ToLower();

            Dictionary<string, Region> regions = (Dictionary<string, Region>)HttpContext.Current.Items[CX.MastersRegions];
            if (regions == null)
            {
                regions = new Dictionary<string, Region>();
                HttpContext.Current.Items.Add(CX.MastersRegions, regions);
            }

            if (
                (regions.ContainsKey(idLow))
                )
            {
                throw new CmsException("Control Region uživá duplicitní ID *{0}*.", c.ID);
            }

            regions.Add(idLow, c);
        }

        public static void RegisterContent(Content c)
        {

            List<Content> contents = (List<Content>)HttpContext.Current.Items[CX.MastersContents];
            if (contents == null)
            {
                contents = new List<Content>();
                HttpContext.Current.Items.Add(CX.MastersContents, contents);
                // The Init handler is attached only when the list is created, that is once per
                // request.
                c.Page.Init += new EventHandler(Page_Init);
            }


            // Duplicate forRegion values are rejected only in DebugWeb. Otherwise both contents
            // are kept and both are placed into the same region.
            if ((Glob.runMode == RunMode.DebugWeb))
            {
                foreach (var cc in contents)
                {
                    if (Strings.Compare(cc.forRegion, c.forRegion, Case.Insenzitive))
                    {
                        throw new CmsException("Obsah pro region *{0}* určuje více controlů, než jeden. (Na region smí odkazovat nejvýše jeden control typu Content.)", c.forRegion);
                    }
                }
            }

            contents.Add(c);
        }

        protected static void Page_Init(object sender, EventArgs e)
        {
            BindContents();
        }

        /// <summary>
        /// Rebinds Contents to regions. Use only if you now what you're doing.
        /// </summary>
        public static void BindContents()
        {

            Dictionary<string, Region> regions = (Dictionary<string, Region>)HttpContext.Current.Items[CX.MastersRegions];
            List<Content> contents = (List<Content>)HttpContext.Current.Items[CX.MastersContents];
            // Contents that match are placed first. All those without a region are collected and
            // reported in one error that lists every bad for value.
            if ((regions != null) && (contents != null))
            {
                List<string> errContents = new List<string>();
                foreach (Content c in contents)
                {
                    String idLow = c.forRegion.ToLower();
                    if (!regions.ContainsKey(idLow))
                    {
                        errContents.Add(c.forRegion);
                        continue;
                    }
                    Region rr = regions[idLow];
                    rr.PlaceContent(c);
                }

                if (errContents.Count > 0)
                {
                    throw new CmsException("Pro jeden nebo více controlů Content nebyl nalezen odpovídající Region. (pro hodnoty atributu for *{0}*)", Strings.Join(", ", errContents.ToArray()));
                }
            }

            // When contents exist but no region registered, every content is reported as
            // unmatched.
            if ((regions == null) && (contents != null))
            {

                List<string> errContents = new List<string>();
                foreach (Content c in contents)
                {
                    String idLow = c.forRegion.ToLower();
                    errContents.Add(c.forRegion);
                }
                if (errContents.Count > 0)
                {
                    throw new CmsException("Pro jeden nebo více controlů Content nebyl nalezen odpovídající Region. (pro hodnoty atributu for *{0}*)", Strings.Join(", ", errContents.ToArray()));
                }

            }

            // This is reached only when no error was thrown. A later call then finds nothing to
            // bind.
            HttpContext.Current.Items.Remove(CX.MastersRegions);
            HttpContext.Current.Items.Remove(CX.MastersContents);
        }

        public static void CheckContents()
        {
            // Outside DebugWeb, nothing is checked.
            if (Glob.runMode != RunMode.DebugWeb)
                return;
            List<Content> contents = (List<Content>)HttpContext.Current.Items[CX.MastersContents];
            if ((contents != null) && (contents.Count > 0))
            {
                throw new CmsException("\r\nNeproběhlo přiřazení obsahu controlů typu IContent do jednotlivých regionů \r\n(v případě uživatelského přetížení metody Page.OnInit může být příčinou opomenuté volání bázové metody Page.OnInit).");
            }
        }
        #endregion Masters Support

    }
}
