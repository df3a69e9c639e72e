/*
 * Keeps a list picker whose item values are integers. Each item is stored as an ASP.NET ListItem
 * holding the number's string form, and selection is read and written by parsing those values back
 * with Conv.ToInt. The two overridden hooks give ListPickerA the selection as a comma-joined
 * string and the disabled ids from view state.
 */
using System;
using System.Collections.Generic;


using System.Web.UI;

using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI {
    public class ListPicker : ListPickerA, INamingContainer {
        /// <summary>
        /// Kept in view state so it persists across postbacks; the getter yields null until a value
        /// is assigned.
        /// </summary>
        public int[] DisabledItems { get { return (int[])ViewState["DisabledItems"]; } set { ViewState["DisabledItems"] = value; } }

        public void AddItem(int value, String text) { AddItem(value, text, false); }
        public void AddItem(int value, String text, bool htmlContent) {
            Items.Add(CreateItem(value, text, htmlContent));
        }
        public void AddItem(int index, int value, String text) { AddItem(index, value, text, false); }
        public void AddItem(int index, int value, String text, bool htmlContent) {
            Items.Insert(index, CreateItem(value, text, htmlContent));
        }

        protected ListItem CreateItem(int value, string text, bool htmlContent) {
            var item = new ListItem(text, value.ToString());
            // Plain items get no htmlContent attribute at all, not a "false" one.
            if (htmlContent) item.Attributes["htmlContent"] = "true";
            return item;
        }

        public int[] SelectedItems {
            get {
                var list = new List<int>();
                foreach (ListItem item in Items) {
                    // Items selected with values "3" and "7" give [3, 7], in list order rather
                    // than the order of selection.
                    if (item.Selected) list.Add(Conv.ToInt(item.Value));
                }
                return list.ToArray();
            }
            set {
                foreach (ListItem item in Items) {
                    // Every item is reassigned, so values absent from the array end up deselected
                    // and an empty array clears the selection.
                    item.Selected = Arr.Contains<int>(value, Conv.ToInt(item.Value));
                }
            }
        }



        protected override String GetSelectedItemsForJs() {
            // A selection of [3, 7] becomes "3,7".
            return Strings.Join(",", (IEnumerable<int>)SelectedItems);
        }
        protected override JsValue GetDisabledItemsForJs() {
            return DisabledItems;
        }

    }
}
