/*
 * Select list of long values. The Value setter selects the first item whose string value equals
 * the number; when nothing matches, it selects index 0. On postback, LoadViewState applies the
 * posted form value, passing the current Value as the fallback. AddEmptyItem puts a placeholder at
 * index 0 and sets _hasFirstEmptyValue, which makes a later indexed insert at 0 throw.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Drawing.Design;
using GalviRen;

namespace Bet.AppBase.UI
{
    public class JLongSelect : JSelectA
    {
        public long Value
        {
            get
            {
                return GalviRen.Conv.ToLong(this.SelectedValue);
            }
            set
            {
                this.ClearSelection();
                bool isDone = false;
                foreach (ListItem item in Items)
                {
                    if (item.Value == value.ToString())
                    {
                        item.Selected = true;
                        isDone = true;
                        break;
                    }
                }
                // A value missing from the list selects the first item rather than leaving nothing
                // selected. An empty list stays unselected.
                if (!isDone && Items.Count > 0) this.SelectedIndex = 0;
            }
        }

        public long Rawvalue { get { return this.Page.Request.Form[this.ID].ToLong(); } }

        public void AddItem(long value, string text) { Items.Add(new ListItem(text, value.ToString())); }
        public void AddItem(int idx, long value, string text)
        {
            if (_hasFirstEmptyValue && idx == 0) throw new ArgumentException("Pokud byla drive pridana empty polozka, tak nelze pridat novou polozku na prvni misto.", "idx");
            Items.Insert(idx, new ListItem(text, value.ToString()));
        }
        public void AddEmptyItem(long value, string text)
        {
            Items.Insert(0, new ListItem(text, value.ToString()));
            _hasFirstEmptyValue = true;
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            if (this.Page.IsPostBack)
            {
                // This runs after base view state is loaded, so the posted value is matched
                // against restored items.
                this.Value = this.Page.Request.Form[this.ID].ToLong(this.Value);
            }
        }
    }
}
