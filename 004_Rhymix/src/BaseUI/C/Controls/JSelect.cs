/*
 * Renders a list control as a visible text input plus a hidden input, with its options emitted
 * separately as a div of p elements. The options are appended to
 * RenderUtils.EndingHtmlCodeStringBuilder, so that markup lands away from the inputs. The hidden
 * input is named with the control ID and carries the selected value; the text input is named ID
 * plus "Txt". Attributes live in two dictionaries: _atts go on the text input and _hAtts on the
 * hidden one. The read-only state is kept in ViewState and cached into _readonly at Load, and
 * Render reads only that cached field.
 */
using System;
using System.Collections.Generic;



using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI {
    public class JSelectA : System.Web.UI.WebControls.ListControl {

        public string visibleMode { get; set; }

        /// <summary>
        /// Only true is stored in ViewState and false removes the key, so an absent entry reads
        /// back as false.
        /// </summary>
        public bool Readonly { get {
            return Conv.ToBool(ViewState["Readonly"], false);
        } set {
            if (value)
                ViewState["Readonly"] = true;
            else
                ViewState.Remove("Readonly");
            _readonly = value;
        } }

        protected bool _readonly = false;

        /// <summary>
        /// Enabled is the inverse of Readonly. Setting Enabled to false makes the control read-only
        /// rather than disabled.
        /// </summary>
        public override bool Enabled {
            get {
                return !Readonly;
            }
            set {
                Readonly = !value;
            }
        }

        protected bool _hasFirstEmptyValue = false;
        #region attributes

        /// <summary>
        /// Created lazily. Null or empty values remove the key instead of storing it, so getAtt
        /// returns null both for unset and for cleared attributes.
        /// </summary>
        private Dictionary<string, string> _atts = null;
        public void setAtt(string key, string value) {
            if (value == null || value == "") {
                if (_atts != null) _atts.Remove(key); return;
            }
            if (_atts == null) _atts = new Dictionary<string, string>();
            _atts[key] = value;
        }
        /// <summary>
        /// Unlike setAtt, this keeps an empty value, which renders as key="".
        /// </summary>
        public void setAttEvenEmpty(string key, string value) {
            if (value == null) value = "";
            if (_atts == null) _atts = new Dictionary<string, string>();
            _atts[key] = value;
        }
        public string getAtt(string name) {
            string result = null;
            if (_atts != null) _atts.TryGetValue(name, out result);
            return result;
        }
        public void removeAtt(string key) {
            if (_atts != null) _atts.Remove(key);
        }
        #endregion
        #region hiddenAttributes

        private Dictionary<string, string> _hAtts = null;
        public void setHAtt(string key, string value) {
            if (value == null || value == "") {
                if (_hAtts != null) _hAtts.Remove(key);
                return;
            }
            if (_hAtts == null) _hAtts = new Dictionary<string, string>();
            _hAtts[key] = value;
        }
        public void setHAttEvenEmpty(string key, string value) {
            if (value == null) value = "";
            if (_hAtts == null) _hAtts = new Dictionary<string, string>();
            _hAtts[key] = value;
        }
        public string getHAtt(string name) {
            string result = null;
            if (_hAtts != null) _hAtts.TryGetValue(name, out result);
            return result;
        }
        public void removeHAtt(string key) {
            if (_hAtts != null) _hAtts.Remove(key);
        }
        #endregion

        public string title { get { return getAtt("title"); } set { setAtt("title", value); } }
        public string Class { get { return getAtt("class"); } set { setAtt("class", value); } }
        public override String CssClass { get { return getAtt("class"); } set { setAtt("class", value); } }
        public string style { get { return getAtt("style"); } set { setAtt("style", value); } }
        /// <summary>
        /// onchange goes to the hidden value input, not the visible text input.
        /// </summary>
        public string onChange { get { return getHAtt("onchange"); } set { setHAtt("onchange", value); } }

        public override short TabIndex {
            // Passes -1 to Conv.ToInt as the fallback for a missing or unparsable tabindex.
            get { return (short)Conv.ToInt(getAtt("tabindex"), -1); }
            set {
                setAtt("tabindex", value.ToString());
            }
        }

        public IDataBinder DataBinder { get; set; }
        public ItemFormatMethodDelegate ItemFormatMethod { get; set; }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // Resyncs the cached flag from ViewState, which on postback is restored before Load.
            _readonly = Readonly;
            if (!PageUtils.IsAjax && !PageUtils.omitControlJsLibs)
                JsLibs.Controls.JSelect.Register();
        }

        /// <summary>
        /// With no DataBinder, the standard ListControl binding is used. Otherwise the items are
        /// rebuilt from DataBinder text and value, and a single non-enumerable DataSource is
        /// treated as a one-item list.
        /// </summary>
        public override void DataBind() {
            if (DataBinder == null) {
                base.DataBind();
                return;
            }
            Items.Clear();
            if (DataSource != null) {
                System.Collections.IEnumerable dataEnumerable = null;
                if (DataSource is System.Collections.IEnumerable)
                    dataEnumerable = (System.Collections.IEnumerable)DataSource;
                else
                    dataEnumerable = new object[] { DataSource };
                foreach (var item in dataEnumerable) {
                    Items.Add(new ListItem(DataBinder.GetText(item), DataBinder.GetValue(item).ToString()));
                }
            }
            // Marks the child controls as built so they are not recreated after this manual bind.
            ChildControlsCreated = true;
        }


        protected override void Render(System.Web.UI.HtmlTextWriter w) {


            // The option list is written only for an editable control; a read-only one renders
            // just the two inputs.
            if (!_readonly) {
                var sb = RenderUtils.EndingHtmlCodeStringBuilder;
                var _ = Environment.NewLine;

                sb.AppendFormat("<div class=\"jSelectList\" id=\"{1}List\">{0}", _, ID);

                // Starts at -1 and is incremented before use, so the first item has index 0, which
                // the hidden-first-item check relies on.
                int jix = -1;
                foreach (ListItem listItem in Items) {
                    jix++;
                    JListItem li;
                    if (ItemFormatMethod == null) li = new JListItem(listItem);
                    else li = ItemFormatMethod(listItem);

                    Dictionary<string, string> atts = new Dictionary<string, string>();

                    var itemCssClass = new CssAttribute();
                    itemCssClass.Add(li.cssClass);
                    // Extra items get only their own class and onclick, with no jItem class and no
                    // data-value, data-text or data-srch.
                    if (!li.isExtraItem) {
                        if (_hasFirstEmptyValue && jix == 0) {
                            itemCssClass.Add("jHiddenItem"); // empty value je schovana za tim divem (a slouzi jen k nastaveni hodnoty na empty)
                        } else {
                            itemCssClass.Add("jItem");
                            if (li.isDisabled) itemCssClass.Add("jDisabledItem");
                        }

                        atts.Add("data-value", listItem.Value.ToHtmlAttribute());
                        // data-text is added only when the plain text differs from the displayed
                        // content, for example when the content carries extra markup.
                        if (li.text != li.content) atts.Add("data-text", li.text.ToHtmlAttribute());
                        if (Strings.NotNullOrEmpty(li.searchText)) atts.Add("data-srch", li.searchText.ToHtmlAttribute());
                    }

                    if (itemCssClass.Count > 0) atts.Add("class", itemCssClass.GetValue());
                    if (!Strings.IsNullOrEmpty(li.onclick)) atts.Add("onclick", li.onclick.ToHtmlAttribute());

                    sb.Append("<p");
                    foreach (var key in atts.Keys) {
                        sb.AppendFormat(" {0}=\"{1}\"", key, atts[key]);
                    }
                    sb.AppendFormat(">{1}</p>{0}", _, li.content);
                }
                sb.AppendFormat("</div>",  _);
            }

            // The class and readonly attribute are written into _atts, so they appear on the text
            // input rendered below.
            if (!_readonly) {
                Class = CssUtils.AddClass(Class, "jSelect");
            }else{
                Class = CssUtils.AddClass(Class, "jSelectReadonly readonly");
                setAtt("readonly", "readonly");
            }


            String text = null;
            String value = null;

            // With nothing selected, the first item's text and value are shown. With no items at
            // all, both stay null.
            ListItem item = SelectedItem;
            if (item == null && Items.Count > 0) item = Items[0];
            if (item != null) {
                text = item.Text;
                if (ItemFormatMethod != null) text = ItemFormatMethod(item).text;
                value = item.Value;
            }

            // The visible input uses the ItemFormatMethod text when one is set, matching the text
            // used for the list items.
            w.Write("<input type=\"text\" name=\"{0}Txt\" value=\"{1}\"", ID, text.ToHtmlAttribute());
            if (_atts != null) {
                foreach (var key in _atts.Keys) {
                    w.Write(string.Format(" {0}=\"{1}\"", key, _atts[key].ToHtmlAttribute()));
                }
            }
            w.Write(" />");

            // The hidden input's name is the control ID, so the posted value arrives under ID.
            w.Write("<input type=\"hidden\" name=\"{0}\" value=\"{1}\"", ID, value.ToHtmlAttribute());
            if (_hAtts != null) {
                foreach (var key in _hAtts.Keys) {
                    w.Write(string.Format(" {0}=\"{1}\"", key, _hAtts[key].ToHtmlAttribute()));
                }
            }
            w.Write(" />");
        }
    }
}
