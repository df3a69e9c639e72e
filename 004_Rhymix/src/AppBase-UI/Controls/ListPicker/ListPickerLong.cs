/*
 * Holds list items whose values are long numbers stored as strings. Callers add items by long
 * value and read or set the selection as long arrays. The two overrides pass the selection as a
 * comma-joined string and the disabled items as a JsValue for client script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;


namespace Bet.AppBase.UI {
    public class ListPickerLong : ListPickerA, INamingContainer {
        
        /// <summary>
        /// Kept in view state under one key. Reading it before it is ever set yields null, and that
        /// null is passed as is by GetDisabledItemsForJs.
        /// </summary>
        public long[] DisabledItems { get { return (long[])ViewState["DisabledItems"]; } set { ViewState["DisabledItems"] = value; } }


        public void AddItem(long value, string text) {
            AddItem(value, text, false);
        }

        public void AddItem(long value, string text, bool htmlContent) {
            Items.Add(CreateItem(value, text, htmlContent));
        }

        public void AddItem(Int32 index, long value, string text) {
            AddItem(index, value, text, false);
        }

        public void AddItem(Int32 index, long value, string text, Boolean htmlContent) {
            Items.Insert(index, CreateItem(value, text, htmlContent));
        }

        /// <summary>
        /// The long is stored as its decimal string, which SelectedItems turns back with
        /// Conv.ToLong. The htmlContent attribute is set to "true" only when asked for and is
        /// otherwise absent.
        /// </summary>
        protected ListItem CreateItem(long value, string text, Boolean htmlContent) {
            ListItem item = new ListItem(text, value.ToString());
            if (htmlContent) {
                item.Attributes["htmlContent"] = "true";
            }
            return item;
        }

        public long[] SelectedItems {
            get {
                var list = new List<long>();
                foreach (ListItem item in Items) {
                    if (item.Selected) {
                        list.Add(Conv.ToLong(item.Value));
                    }
                }
                return list.ToArray();
            }
            // Every item is rewritten, so items missing from the array become unselected. For
            // example, setting {3} on items 1, 3 and 5 leaves only 3 selected.
            set {
                foreach (ListItem item in Items) {
                    item.Selected = Arr.Contains(value, Conv.ToLong(item.Value));
                }
            }
        }

        protected override string GetSelectedItemsForJs() {
            return Strings.Join(",", SelectedItems);
        }
        protected override JsValue GetDisabledItemsForJs() {
            return DisabledItems;
        }
    }
}
