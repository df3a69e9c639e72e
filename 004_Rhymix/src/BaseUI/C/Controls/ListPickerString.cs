/*
 * Works like the integer picker, but item values stay strings and are never converted. Selection
 * is matched against each item's Value exactly as stored. ListPickerA receives the selected values
 * as a comma-joined string and the disabled values straight from view state.
 */
using System;
using System.Collections.Generic;


using System.Web.UI;

using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI {
    public class ListPickerString : ListPickerA, INamingContainer {
        /// <summary>
        /// Survives postbacks via view state; null until set.
        /// </summary>
        public string[] DisabledItems { get { return (string[])ViewState["DisabledItems"]; } set { ViewState["DisabledItems"] = value; } }

        public void AddItem(String value, String text) { AddItem(value, text, false); }
        public void AddItem(String value, String text, bool htmlContent) {
            Items.Add(CreateItem(value, text, htmlContent));
        }
        public void AddItem(int index, String value, String text) { AddItem(index, value, text, false); }
        public void AddItem(int index, String value, String text, bool htmlContent) {
            Items.Insert(index, CreateItem(value, text, htmlContent));
        }

        /// <summary>
        /// Plain items carry no htmlContent attribute, so markup only changes when htmlContent is
        /// true.
        /// </summary>
        protected ListItem CreateItem(String value, string text, bool htmlContent) {
            var item = new ListItem(text, value);
            if (htmlContent) item.Attributes["htmlContent"] = "true";
            return item;
        }

        public string[] SelectedItems {
            get {
                var list = new List<string>();
                foreach (ListItem item in Items) {
                    // The values come back in list order, so "b" and "a" selected in that display
                    // order give ["b", "a"].
                    if (item.Selected) list.Add(item.Value);
                }
                return list.ToArray();
            }
            set {
                foreach (ListItem item in Items) {
                    // Overwrites every item's state, so any item whose value is absent from the
                    // array is deselected.
                    item.Selected = Arr.Contains<string>(value, item.Value);
                }
            }
        }


        protected override String GetSelectedItemsForJs() {
            // Values containing commas would be indistinguishable once joined, e.g. "a,b" and "c"
            // give "a,b,c".
            return Strings.Join(",", (IEnumerable<string>)SelectedItems);
        }
        protected override JsValue GetDisabledItemsForJs() {
            return DisabledItems;
        }

    }
}
