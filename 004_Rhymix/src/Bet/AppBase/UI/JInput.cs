using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using GalviRen;
using Bet.AppBase.UI;
using System.Web.UI.WebControls;
using System.Collections;

namespace Bet.AppBase.UI
{
    /// <summary>
    /// A text input offering Items as a pick list. The list markup goes to
    /// RenderUtils.EndingHtmlCodeStringBuilder, not to the control's own writer.
    /// </summary>
    public class JInput : Div
    {
        protected bool _isInteractive;
        /// <summary>Pokud je nastaveno na true, pak je ovladac readonly.</summary>
        public bool Readonly
        {
            get
            {
                return ViewState["Readonly"].ToBool(false);
            }
            set
            {
                ViewState["Readonly"] = value;
            }
        }
        /// <summary>Pokud je nastaveno na false, pak je ovladac nepristupny.</summary>
        public bool Enabled
        {
            get
            {
                // The flag is stored inverted under "disabled", so an unset key means enabled.
                return !ViewState["disabled"].ToBool();
            }
            set
            {
                ViewState["disabled"] = !value;
            }
        }
        /// <summary>Urcuje, zda se ma ke ovladaci pridat sipka.</summary>
        public bool withArrow { get; set; }

        /// <summary>Vráti true, pokud je zobrazen prázdný řetězec, mezera nebo prázdná hodnota.</summary>
        public bool isEmpty
        {
            get
            {
                return GalviRen.Strings.IsNullEmptyOrWhite(Value);
            }
        }
        /// <summary>Read/Write. Nastavuje funkci, ktera bude spustena po vybrani hodnoty.</summary>
        public string OnItemSelect
        {
            get
            {
                return getAtt("data-onitemselect");
            }
            set
            {
                setAtt("data-onitemselect", value);
            }
        }
        /// <summary>Kolekce nabízených položek.</summary>
        public ListItemCollection Items { get; protected set; }

        protected string[] vsItems
        {
            get
            {
                // Items are stored as a flat array of text, value pairs; see SaveViewState.
                return (string[])ViewState["items"];
            }
            set
            {
                ViewState["items"] = value;
            }
        }
        /// <summary>Ovládací prvek lze vázat na data.</summary>
        public object DataSource { get; set; }
        /// <summary>
        /// Určuje, jaká vlastnost datového zdroje DataSource je ukázána jako text ve vlastnosti Text položky Items.
        /// Pokud je null de vlastnost se bere object.ToString a je nastavena do vlastnosti Value a Text podle stavu na DataValueField.
        /// </summary>
        public string DataTextField { get; set; }
        /// <summary>
        /// Určuje, jaká vlastnost datového zdroje DataSource je předána jako hodnota ve vlastnost Value položky Items.
        /// Pokud je null de vlastnost se bere object.ToString a je nastavena do vlastnosti Value a Text podle stavu DataTextField.
        /// </summary>
        public string DataValueField { get; set; }
        /// <summary>Součásť Posting data. Hodnota posledníte odeslaného textu.</summary>
        public string Value { get; set; }

        protected string vsValue
        {
            get
            {
                return ViewState["value"].ToStringN();
            }
            set
            {
                ViewState["value"] = value;
            }
        }

        public JInput()
            : base()
        {
            tag = "input";
            noContent = true;
            Items = new ListItemCollection();
        }

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            // The posted value is read first. LoadViewState falls back to view state only when the
            // field was not posted, so a posted empty string still wins.
            this.Value = Page.Request.Form[ID].ToStringN();
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            if (Page.Request.Form[ID] == null)
            {
                this.Value = this.vsValue;
            }
            if (vsItems != null)
            {
                Items = new ListItemCollection();
                // Entries are read in pairs, text at i and value at i + 1. A trailing unpaired
                // entry is ignored.
                for (int i = 0; i < vsItems.Length - 1; i += 2)
                {
                    Items.Add(new ListItem(vsItems[i], vsItems[i + 1]));
                }
            }
        }
        /// <summary>Naváže data do slovníku items.</summary>
        public override void DataBind()
        {
            // A null DataSource leaves the existing Items untouched.
            if (DataSource == null) return;

            this.Items = new ListItemCollection();
            // A string is IEnumerable, so a string DataSource yields one item per character.
            if (DataSource is System.Collections.IEnumerable)
            {
                foreach (object o in (System.Collections.IEnumerable)DataSource)
                {
                    ListItem item = this.CreateItem(o);
                    this.Items.Add(item);
                }
            }
            else
            {
                ListItem item = this.CreateItem(DataSource);
                this.Items.Add(item);
            }
        }
        protected ListItem CreateItem(object o)
        {
            ListItem item = new ListItem();
            string value = null;
            string text = null;
            if (DataValueField != null)
            {
                value = Intro.Property(this.DataValueField, o);
            }
            if (DataTextField != null)
            {
                text = Intro.Property(DataTextField, o);
            }
            // With neither field set, o must not be null because ToString is called on it. With
            // only one field set, the other takes its value.
            if (DataValueField == null && DataTextField == null)
            {
                value = o.ToString();
                text = value;
            }
            else if (DataValueField != null && DataTextField == null)
            {
                text = value;
            }
            else if (DataValueField == null && DataTextField != null)
            {
                value = text;
            }
            item.Value = value; item.Text = text;
            return item;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!PageUtils.IsAjax && !PageUtils.omitControlJsLibs) JsLibs.Controls.JSelect.Register();
        }

        /// <summary>
        /// Rendering state is applied here, after PreRender. Render reads _isInteractive, which is
        /// set only in this method.
        /// </summary>
        protected override object SaveViewState()
        {
            List<string> items = new List<string>();
            foreach (ListItem item in this.Items)
            {
                items.Add(item.Text);
                items.Add(item.Value);
            }
            this.vsItems = items.ToArray();
            this.vsValue = this.Value;

            _isInteractive = Enabled && !Readonly;
            if (!Enabled)
            {
                this.setAtt("disabled", "disabled");
            }
            if (Readonly)
            {
                CssUtils.AddClass(this, "jInputReadonly readonly");
                this.setAtt("readonly", "readonly");
            }
            else
            {
                CssUtils.AddClass(this, "jInput");
            }
            if (withArrow) CssUtils.AddClass(this, "arrowed");
            return base.SaveViewState();
        }

        protected override void Render(HtmlTextWriter w)
        {
            this.setAtt("name", ID);
            this.setAtt("value", Value);
            this.setAtt("type", "text");
            // Disabled or readonly inputs get no pick list.
            if (_isInteractive)
            {
                StringBuilder sb = RenderUtils.EndingHtmlCodeStringBuilder;
                string nl = System.Environment.NewLine;
                sb.AppendFormat("<div class=\"jSelectList\" id=\"{1}List\">{0}", nl, ID);
                foreach (ListItem item in this.Items)
                {
                    // Value and text are encoded separately, as an attribute and as element
                    // content.
                    sb.AppendFormat("<p class=\"jItem\" data-value=\"{1}\">{2}</p>{0}", nl, item.Value.ToHtmlAttribute(), item.Text.ToHtml());
                }
                sb.AppendFormat("</div>", nl);
            }

            base.Render(w);
        }
    }
}
