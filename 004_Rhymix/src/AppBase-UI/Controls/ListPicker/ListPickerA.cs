/*
 * Renders a picker made of two multi-select lists. Items whose Selected flag is set go into the
 * left list and the rest go into the right list. Buttons between the lists call client-side script
 * to move items across. The selection returns to the server through a hidden field: SaveViewState
 * fills it from the abstract GetSelectedItemsForJs, and on postback LoadViewState reads it back
 * and resets each item's Selected flag. Optional per-item tooltips come from DataTitleField and
 * are kept in ViewState as an array matched to Items by position. Extra client event handlers for
 * each list are held in two dictionaries that Render writes out as attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using GalviRen;

namespace Bet.AppBase.UI {
    /// <summary>
    /// Subclasses decide how the selected and disabled items are encoded for the client script; the
    /// rendering and the postback round trip live here.
    /// </summary>
    public abstract class ListPickerA : ListControl, INamingContainer {
        #region Odpověď na render parametry
        /// <summary>
        /// Text of the help span next to the move buttons; if it is null or empty when Render runs,
        /// Render sets it to "(?)" and writes it unencoded.
        /// </summary>
        public string helpIconText { get; set; }
        #endregion

        #region proměnné pro attributy
        /// <summary>
        /// Attributes for the left select, which holds the selected items; Render adds its own keys
        /// and writes every entry as an attribute.
        /// </summary>
        protected Dictionary<string, string> _attsA;
        /// <summary>
        /// Attributes for the right select, which holds the unselected items, used the same way as
        /// _attsA.
        /// </summary>
        protected Dictionary<string, string> _attsB;
        #endregion

        #region Vlastnosti stránky 

        public string SelectedItemsText {
            get { return Conv.ToStringN(ViewState["SelectedItemsText"]); }
            set { ViewState["SelectedItemsText"] = value; }
        }
        public string AllItemsText {
            get { return Conv.ToStringN(ViewState["AllItemsText"]); }
            set { ViewState["AllItemsText"] = value; }
        }

        public string DataTitleField {
            get { return Conv.ToString(ViewState["DataTitleField"]); }
            set { ViewState["DataTitleField"] = value; }
        }
        /// <summary>
        /// Tooltips matched to Items by index, so titles[i] belongs to the i-th item; it stays null
        /// until a data source is bound with DataTitleField set.
        /// </summary>
        protected string[] titles {
            get { return (string[])ViewState["titles"]; }
            set { ViewState["titles"] = value; }
        }

        public int Size {
            get { return Conv.ToInt(ViewState["Size"], 5); }
            set { ViewState["Size"] = value; }
        }
        public string Class { get { return CssClass; } set { CssClass = value; } }

        public string onChange { get { return Conv.ToStringN(ViewState["onChange"]); } set { ViewState["onChange"] = value; } }
        #endregion

        #region vnější proměnné

        /// <summary>
        /// Passing true clears the error; passing false stores title, which Render uses as the left
        /// list's tooltip and marks with the badInput class.
        /// </summary>
        public void MarkAsValid(bool result, string title) {
            this.errTitle = result ? "" : title;
        }
        protected string errTitle {
            get { return Conv.ToStringN(ViewState["errTitle"]); }
            set { ViewState["errTitle"] = value; }
        }
        /// <summary>
        /// Returns true when every item is selected, which includes a list with no items.
        /// </summary>
        public bool isAllSelected {
            get {
                bool result = true;
                foreach (var item in this.Items) {
                    if (((ListItem)item).Selected == false) {
                        result = false;
                        break;
                    }
                }
                return result;
            }
        }

        public void SelectAll() {
            foreach (var item in this.Items) {
                ((ListItem)item).Selected = true;
            }
        }

        /// <summary>
        /// Returns true when no item is selected, including when there are no items at all.
        /// </summary>
        public bool isEmpty {
            get {
                foreach (var item in this.Items) {
                    if (((ListItem)item).Selected == true) {
                        return false;
                    }
                }
                return true;
            }

        }

        /// <summary>
        /// Name of the hidden field that carries the selection between requests; for ID "Roles" it
        /// is "RolesSelectedState".
        /// </summary>
        protected string SelectedHelperID { get { return ID + "SelectedState"; } }

        #endregion

        #region atributy

        /// <summary>
        /// The A handlers go on the left select. There are no properties for onchange or ondblclick
        /// because Render always sets those keys itself.
        /// </summary>
        public string onmousedownA { get { return getAttA("onmousedown"); } set { setAttA("onmousedown", value); } }
        public string onmouseupA { get { return getAttA("onmouseup"); } set { setAttA("onmouseup", value); } }

        public string onmouseoverA { get { return getAttA("onmouseover"); } set { setAttA("onmouseover", value); } }
        public string onmousemoveA { get { return getAttA("onmousemove"); } set { setAttA("onmousemove", value); } }
        public string onmouseoutA { get { return getAttA("onmouseout"); } set { setAttA("onmouseout", value); } }

        public string onkeypressA { get { return getAttA("onkeypress"); } set { setAttA("onkeypress", value); } }
        public string onkeydownA { get { return getAttA("onkeydown"); } set { setAttA("onkeydown", value); } }
        public string onkeyupA { get { return getAttA("onkeyup"); } set { setAttA("onkeyup", value); } }

        // --------------------------

        public string onmousedownB { get { return getAttB("onmousedown"); } set { setAttB("onmousedown", value); } }
        public string onmouseupB { get { return getAttB("onmouseup"); } set { setAttB("onmouseup", value); } }

        public string onmouseoverB { get { return getAttB("onmouseover"); } set { setAttB("onmouseover", value); } }
        public string onmousemoveB { get { return getAttB("onmousemove"); } set { setAttB("onmousemove", value); } }
        public string onmouseoutB { get { return getAttB("onmouseout"); } set { setAttB("onmouseout", value); } }

        public string onkeypressB { get { return getAttB("onkeypress"); } set { setAttB("onkeypress", value); } }
        public string onkeydownB { get { return getAttB("onkeydown"); } set { setAttB("onkeydown", value); } }
        public string onkeyupB { get { return getAttB("onkeyup"); } set { setAttB("onkeyup", value); } }


        #endregion

        #region role atributů pro atributy
        /// <summary>
        /// A null or empty value removes the key, so Render writes no empty attribute for it.
        /// </summary>
        protected void setAttA(string key, string value) {
            if (value == null || value == "") {
                if (_attsA.ContainsKey(key)) {
                    _attsA.Remove(key);
                }
            } else {
                _attsA[key] = value;
            }
        }
        /// <summary>
        /// Returns null when the attribute was never set or was cleared.
        /// </summary>
        protected string getAttA(string name) {
            string result = null;
            if (_attsA.ContainsKey(name)) {
                result = _attsA[name];
            }
            return result;
        }

        protected void setAttB(string key, string value) {
            if (value == null || value == "") {
                if (_attsB.ContainsKey(key)) {
                    _attsB.Remove(key);
                }
            } else {
                _attsB[key] = value;
            }
        }
        protected string getAttB(string name) {
            string result = null;
            if (_attsB.ContainsKey(name)) {
                result = _attsB[name];
            }
            return result;
        }
        #endregion

        /// <summary>
        /// The dictionaries are plain fields and are not saved in ViewState, so values put in them
        /// last only for the current request.
        /// </summary>
        public ListPickerA() {
            _attsA = new Dictionary<string, string>();
            _attsB = new Dictionary<string, string>();
        }


        /// <summary>
        /// Runs after the base class restores Items, then overrides each item's Selected flag from
        /// the posted hidden field. For example, a posted value of "3, 7" selects the items whose
        /// Value is "3" or "7" and clears all others.
        /// </summary>
        protected override void LoadViewState(object savedState) {
            base.LoadViewState(savedState);
            string[] selected = Strings.SplitAndTrim(this.Page.Request[this.SelectedHelperID].Trim(), ",");
            if (selected != null) {
                foreach (ListItem item in this.Items) {
                    item.Selected = Arr.Contains(selected, item.Value);
                }
            }
        }

        /// <summary>
        /// The returned string becomes the hidden field's value, so it must be in the
        /// comma-separated form that LoadViewState parses back.
        /// </summary>
        protected abstract string GetSelectedItemsForJs();
        /// <summary>
        /// Returning null skips the disabled-item script entirely.
        /// </summary>
        protected abstract JsValue GetDisabledItemsForJs();

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            var disabled = this.GetDisabledItemsForJs();
            if (disabled != null) {
                // The script looks up the disabled items through a global variable named
                // TiLpDisabled plus the control ID.
                JsUtils.RegisterJsVariable("TiLpDisabled" + this.ID, disabled);
                JsUtils.OnLoad("BetJs.Controls.ListPicker.IniDisabled('{0}');", this.ID);
            }

            // Builds titles only on the first request, and only when PerformDataBinding has not
            // already filled them. Each entry is what Intro.Property returns for DataTitleField on
            // one data source entry.
            if (this.Page.IsPostBack == false && this.titles == null && this.DataTitleField != null && this.DataTitleField != "") {
                if (this.DataSource is System.Collections.IEnumerable) {
                    var tt = new List<string>();
                    foreach (var dSource in ((System.Collections.IEnumerable)this.DataSource)) {
                        tt.Add(Intro.Property(this.DataTitleField, dSource));
                    }
                    titles = tt.ToArray();
                }
            }
        }

        /// <summary>
        /// When AppendDataBoundItems is set, items added before binding keep their titles. For
        /// example, with 2 existing items and titles null, the result is "", "" followed by one
        /// title per bound entry, which keeps the index match with Items.
        /// </summary>
        protected override void PerformDataBinding(System.Collections.IEnumerable dataSource) {
            int start = this.AppendDataBoundItems ? this.Items.Count : 0;
            base.PerformDataBinding(dataSource);
            if (dataSource != null && this.DataTitleField != null && this.DataTitleField != "") {
                var tt = new List<string>();
                for (int i = 0; i < start; i++) {
                    tt.Add(this.titles != null && i < this.titles.Length ? this.titles[i] : "");
                }
                foreach (var dSource in dataSource) {
                    tt.Add(DataBinder.Eval(dSource, this.DataTitleField, "{0}"));
                }
                titles = tt.ToArray();
            }
        }

        /// <summary>
        /// The hidden field and the onChange hook are registered here, so they exist only when view
        /// state is saved.
        /// </summary>
        protected override object SaveViewState() {
            JsUtils.RegisterJsLib(JsLibs.Controls.ControlsMain);
            this.Page.ClientScript.RegisterHiddenField(SelectedHelperID, this.GetSelectedItemsForJs());

            // Registrace onChange
            if (this.onChange != "") {
                // Single quotes are escaped because the handler text is placed inside a
                // single-quoted script string; for example, alert('x') becomes alert(\'x\').
                JsUtils.OnLoad("BetJs.Controls.ListPicker.RegisterOnChangeEvent('{0}', '{1}');", this.ID, this.onChange.Replace("'", "\\'"));
            }


            return base.SaveViewState();
        }



        /// <summary>
        /// Writes a table whose first column holds the selected list, whose middle column holds the
        /// move buttons, and whose third column holds the unselected list.
        /// </summary>
        protected override void Render(HtmlTextWriter w) {
            StringBuilder src = new StringBuilder();
            StringBuilder dst = new StringBuilder();

            // Předpřipravení obsahů Itemů
            int titlesCount = 0;
            // Each item's option markup goes into dst when the item is selected and into src when
            // it is not, keeping the order of Items within each list.
            foreach (ListItem item in Items) {
                var which = item.Selected ? dst : src;
                // An item whose htmlContent attribute is "true" keeps its text as raw markup; any
                // other item is HTML-encoded.
                string content = item.Attributes["htmlContent"] == "true" ? item.Text : item.Text.ToHtml();
                if (this.DataTitleField != null && this.DataTitleField != "") {
                    // titlesCount advances across both lists in Items order, so the n-th item gets
                    // titles[n]. Items beyond the array's length get an empty title; for example,
                    // 3 items with 2 titles give the third item "".
                    which.AppendFormat("<option value=\"{0}\" title=\"{2}\">{1}</option>", item.Value.ToHtmlAttribute(), content, ((titles != null && titlesCount < titles.Length ? titles[titlesCount++] : null) ?? "").ToHtmlAttribute());
                    which.AppendLine();
                } else {
                    which.AppendFormat("<option value=\"{0}\">{1}</option>", item.Value.ToHtmlAttribute(), content);
                    which.AppendLine();
                }
            }

            // Základní třída
            string cls = "";
            if (CssClass != null & CssClass != "") { cls = String.Format(" class=\"{0}\"", CssClass); }

            //
            // Začátek 
            w.Write("<table id=\"{0}\"{1}>", ID, cls);


            //
            // Nadpisy
            if (SelectedItemsText != "" || AllItemsText != "") {
                // The heading row is written only when at least one of the two heading texts is
                // non-empty.
                w.Write("<tr><td class=\"tcol1\">");
                w.Write(SelectedItemsText);
                w.Write("</td><td class=\"tcol2\">&nbsp;</td><td class=\"tcol3\">");
                w.Write(AllItemsText);
                w.Write("</td></tr>");
            }

            //
            // Vlastní obsah
            w.Write("<tr><td class=\"tcol1\">");

            // The badInput class marks the left list when MarkAsValid stored an error title.
            string classA = "listPicker listPickerA";
            if (errTitle != "") {
                classA = classA + " badInput";
            }

            // These keys overwrite any value set through setAttA on every render, so name, title,
            // class and the event handlers below cannot be customised.
            this._attsA["name"] = this.ID + "DstList";
            this._attsA["title"] = this.errTitle;
            this._attsA["class"] = classA;
            this._attsA["multiple"] = "multiple";
            this._attsA["size"] = this.Size.ToString();
            this._attsA["onchange"] = "BetJs.Controls.ListPicker.ItemSelected(event, this);";
            // Double-clicking in the left list calls RemoveItem, which the middle ">" button also
            // uses.
            this._attsA["ondblclick"] = String.Format("BetJs.Controls.ListPicker.RemoveItem(event, '{0}'); return false;", this.ID);

            w.Write("<select");
            foreach (string key in _attsA.Keys) {
                w.Write(String.Format(" {0}=\"{1}\"", key, _attsA[key]));
            }
            w.Write(">");
            w.Write(dst.ToString());
            w.Write("</select>");
            w.Write("</td><td class=\"tcol2\">");
            // Each button passes the control ID to its script call and returns false.
            w.Write(String.Format("\r\n<button onclick=\"BetJs.Controls.ListPicker.RemoveItem(event, '{0}'); return false;\" class=\"listPickerArrow\">&gt;</button><br />", ID));
            w.Write(String.Format("\r\n<button onclick=\"BetJs.Controls.ListPicker.CrossItems(event, '{0}'); return false;\" class=\"listPickerArrow\" title=\"zaměnit\">&lt;&gt;</button><br />", ID));
            w.Write(String.Format("\r\n<button onclick=\"BetJs.Controls.ListPicker.AddItem(event, '{0}'); return false;\" class=\"listPickerArrow\">&lt;</button><br />", ID));
            // The default is written back to the property, so it stays set for later uses of this
            // instance.
            if (this.helpIconText == null || this.helpIconText == "") this.helpIconText = "(?)";
            w.Write(string.Format("<span class=\"helpIcon\" title=\"klik a Ctrl = přesunout vše\">{0}</span></td>", this.helpIconText));
            w.Write("<td class=\"tcol3\">");
            // The right list is named SrcList. Double-clicking in it calls AddItem, which the "<"
            // button also uses.
            this._attsB["name"] = this.ID + "SrcList";
            this._attsB["class"] = "listPicker listPickerB";
            this._attsB["multiple"] = "multiple";
            this._attsB["size"] = this.Size.ToString();
            this._attsB["onchange"] = "BetJs.Controls.ListPicker.ItemSelected(event, this);";
            this._attsB["ondblclick"] = String.Format("BetJs.Controls.ListPicker.AddItem(event, '{0}'); return false;", this.ID);
            w.Write("<select");
            foreach (string key in _attsB.Keys) {
                w.Write(String.Format(" {0}=\"{1}\"", key, _attsB[key]));
            }
            w.Write(">");
            w.Write(src.ToString());
            w.Write("</select></td></tr>");
            //
            // Konec
            w.Write("</table>");

        }
    }
}
