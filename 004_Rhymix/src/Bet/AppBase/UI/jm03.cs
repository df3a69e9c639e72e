/*
 * Multi-select control whose selection is a set of int item values. Rendering writes a hidden
 * field named ID, a text input named ID plus Sel, and an item list queued into the shared ending
 * HTML buffer, where each item is a paragraph with jItem plus disabled or jCh. On view-state load,
 * the comma-separated list posted in the hidden field replaces the selection. DisabledItems and
 * the error title survive postbacks in view state.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using GalviRen;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Text;
using System.Web;

namespace Bet.AppBase.UI
{
    /// <summary>
    /// Vykreslí kontrol s výběrem více položek z kolekce.<br />
    /// Nepoužívá HtmlSelect.<br />
    /// Položky se vykreslí jako odstavce, jejichž stav je nastaven pomocí css tříd jItem, jCh a disabled.
    /// </summary>
    public class jm03 : ListControl
    {
        /// <summary>
        /// Items whose values are listed here render as disabled and never get jCh, even when
        /// selected.
        /// </summary>
        public int[] DisabledItems
        {
            get
            {
                return (int[])ViewState["DisabledItems"];
            }
            set
            {
                ViewState["DisabledItems"] = value;
            }
        }

        /// <summary>Pokud je podmínka result false, uloží chybový titulek, jinak ho vymaže.</summary>
        /// <param name="result">podmínka</param>
        /// <param name="title">chybový titulek</param>
        public void MarkAsValid(bool result, string title)
        {
            // An empty string marks the control valid; otherwise title is stored.
            errTitle = result ? "" : title;
        }

        private string errTitle
        {
            get { return ViewState["errTitle"].ToStringN(); }
            set { this.ViewState["errTitle"] = value; }
        }

        /// <summary>Read only. Pokud je istina, pak je kazda polozka vybrana.</summary>
        public bool isAllSelected
        {
            get
            {
                // An empty list counts as all selected.
                bool isAllSelected = true;
                foreach (ListItem item in Items)
                {
                    if (!item.Selected)
                    {
                        isAllSelected = false; break;
                    }
                }
                return isAllSelected;
            }
        }

        public void AddItem(int value, string text) { Items.Add(new ListItem(text, value.ToString())); }
        public void AddItem(int index, int value, string text)
        {
            Items.Insert(index, new ListItem(text, value.ToString()));
        }
        public void SelectAll()
        {
            foreach (ListItem item in Items)
            {
                item.Selected = true;
            }
        }

        /// <summary>Read/Write. Nastavuje a cte kolekci vybaranych prvku.</summary>
        public int[] SelectedItems
        {
            get
            {
                List<int> l = new List<int>();
                foreach (ListItem item in this.Items)
                {
                    if (item.Selected) l.Add(item.Value.ToInt());
                }
                return l.ToArray();
            }
            set
            {
                foreach (ListItem item in this.Items)
                {
                    // Every item is reassigned, so items missing from value become unselected. For
                    // example, {2,5} selects only the items valued 2 and 5.
                    item.Selected = GalviRen.Arr.Contains(value, item.Value.ToInt());
                }
            }
        }
        /// <summary>Read only. True, pokud nebylo vybrano zadne polozky.</summary>
        public bool isEmpty
        {
            get
            {
                foreach (ListItem item in Items)
                {
                    if (item.Selected) return false;
                }
                // This is also true for an empty list.
                return true;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            // The posted hidden field, for example 3,7, becomes the whole selection after base
            // view state is loaded.
            int[] posted = Strings.SplitToInt(this.Page.Request.Form[this.ID], ",");
            this.SelectedItems = posted;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!PageUtils.IsAjax && !PageUtils.omitControlJsLibs)
            {
                JsLibs.Browsers.Register();
                JsLibs.Controls.JSelect.Register();
                JsLibs.Controls.jm03.Register();
            }
        }

        /// <summary>Vrací html kód pro jednu položku.</summary>
        protected virtual void FormatListItem(StringBuilder sb, ListItem item)
        {
            CssAttribute css = new CssAttribute();
            css.Add("jItem");
            int value = item.Value.ToInt();
            // Disabled wins over selected.
            if (GalviRen.Arr.Contains(DisabledItems, value))
            {
                css.Add("disabled");
            }
            else if (item.Selected) css.Add("jCh");
            sb.AppendFormat("<p{3} data-value=\"{1}\">{2}</p>{0}", Environment.NewLine, item.Value.ToHtmlAttribute(), item.Text.ToHtml(), css.Render(true));
        }
        protected void RenderJItem(HtmlTextWriter w)
        {
            // This Div only writes a self-closing input. Its name, ID plus Sel, keeps it apart
            // from the hidden field ID that carries the selection.
            Div div = new Div { tag = "input", noContent = true };
            div.setAtt("name", this.ID + "Sel");
            div.setAtt("value", "");
            div.setAtt("type", "text");
            CssUtils.AddClass(div, "jInput arrowed");
            div.RenderControl(w);
            // The list goes to the shared ending buffer, not to w. Its id, ID plus SelList, links
            // it to the input.
            StringBuilder sb = RenderUtils.EndingHtmlCodeStringBuilder;
            string nl = System.Environment.NewLine;
            sb.AppendFormat("<div class=\"jSelectList\" id=\"{1}SelList\">{0}", nl, ID);
            foreach (ListItem item in this.Items)
            {
                FormatListItem(sb, item);
            }
            sb.AppendFormat("</div>", nl);           
        }

        protected override void Render(HtmlTextWriter w)
        {
            w.Write("<div class=\"jMultiSelect\" id=\"{0}Div\">", ID);
            // The field is rendered empty each time, so the selection reaches the server only
            // through what gets posted here.
            w.Write("<input type=\"hidden\" name=\"{0}\" value=\"{1}\" />", ID, "");
            RenderJItem(w);
            w.Write("<div class=\"jMultiSelectList\"></div>");
            w.Write("<p class=\"prikazy\">");
            w.Write("<span class=\"prikaz\" onclick=\"BetJs.UI.jm.RemoveAll('{0}');\">odebrat vše</span>", ID);
            w.Write(" | ");
            w.Write("<span class=\"prikaz\" onclick=\"BetJs.UI.jm.RemoveSelected('{0}');\">odebrat vybrane</span>", ID);
            w.Write("</p>");
            w.Write("</div>");
        }
    }
}
