/*
 * Select list of string values. The Value setter clears the selection and marks the first item
 * whose value equals the given string exactly; when none does, it selects index 0. On postback the
 * posted field is applied after view state loads. Rawvalue returns the posted field as it was
 * sent.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Drawing.Design;
using GalviRen;

namespace Bet.AppBase.UI
{
    /// <summary>
    /// Ovladac select, ktery provede validaci na string a hlasi chybu.
    /// </summary>
    public class JStringSelect : JSelectA
    {
        public string Value
        {
            get
            {
                return this.SelectedValue;
            }
            set
            {
                this.ClearSelection();
                bool isDone = false;
                foreach (ListItem item in Items)
                {
                    // The comparison is exact and case-sensitive, so abc does not select ABC.
                    if (item.Value == value)
                    {
                        item.Selected = true;
                        isDone = true;
                        break;
                    }
                }
                if (!isDone && Items.Count > 0) this.SelectedIndex = 0;
            }
        }

        public string Rawvalue { get { return this.Page.Request.Form[this.ID] .ToStringN(); } }

        public void AddItem(string value, string text) { Items.Add(new ListItem(text, value)); }
        public void AddItem(int idx, string value, string text)
        {
            // Once AddEmptyItem has put a placeholder at index 0, inserting there would displace
            // it, so the call throws.
            if (_hasFirstEmptyValue && idx == 0) throw new ArgumentException("Pokud byla drive pridana empty polozka, tak nelze pridat novou polozku na prvni misto.", "idx");
            Items.Insert(idx, new ListItem(text, value));
        }
        public void AddEmptyItem(string value, string text)
        {
            Items.Insert(0, new ListItem(text, value));
            _hasFirstEmptyValue = true;
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            if (this.Page.IsPostBack)
            {
                // A field absent from the post falls back to the current selection.
                this.Value = this.Page.Request.Form[this.ID] .ToStringN(this.Value);
            }
        }
    }
}
