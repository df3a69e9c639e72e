using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI
{
    /// <summary>
    /// Ovladací prvek pro editaci doby (lze zadat objedem i cas).
    /// </summary>
    public class Doba : Div
    {
        protected string _defaultClass = "txDoba"; 
        protected string _valueText;
        /// <summary>
        /// Hodnota v minutach
        /// </summary>
        public int Value { get { return Conv.CzDobaToInt(_valueText); } set{_valueText = FormatUtils.Doba(value);} }
        public string ValueText { get { return _valueText; } set{_valueText =value;} }
        protected string valueVS { get { return ViewState["value"].ToStringN(); } set { ViewState["value"] = value; } }
        /// <summary>
        /// Vraci true pokud je zadany platny vstup
        /// </summary>
        public bool isValid
        {
            get
            {
                // int.MinValue is the fallback. Any text the converter cannot read makes this
                // false.
                return Conv.CzDobaToInt(_valueText,int.MinValue)==int.MinValue?false:true;
            }
        }
        /// <summary>
        /// Vraci true pokud je hodnota prazdna. Test se provadi jako funkce IsNullEmptyOrWhite nad textovou hodnotou prvku.
        /// </summary>
        public bool isEmpty
        {
            get
            {
                return _valueText.IsNullEmptyOrWhite();
            }
        }
        /// <summary>Nastavuje nebo vraci hodnotu atributu onblur</summary>
        public string onblur { get { return getAtt("onblur"); } set { setAtt("onblur", value); } }
        public string onfocus { get { return getAtt("onfocus"); } set { setAtt("onfocus", value); } }
        /// <summary>
        /// Pokud je nastaveno na true, je prvek jen "ke cteni".
        /// </summary>
        public bool Readonly { get; set; }
        /// <summary>
        /// Pokud je Readonly true, lze nastavit i CSS tridu prvku, ktera se zapise jako obsah atributu class.
        /// </summary>
        public string ReadonlyClass { get; set; }
        /// <summary>
        /// JavaScript kod spusteny po stisku klavesy Enter.
        /// </summary>
        public string onEnter { get; set; }
        /// <summary> Zda je pouze hodinova doba</summary>
        public bool hourMode { get { return getAtt("data-hourMode").ToBool(); } set { setAtt("data-hourMode", value ? "true" : null); } }
        public bool IsAjax { get; set; }
        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            // The posted field is read before view state loads. A posted value therefore wins over
            // the stored one.
            _valueText = this.Page.Request.Form[ID];
        }

        /// <summary>
        /// nastavi do Value a ValueText hodnotu ktera je v ViewState
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            // Falls back to view state only when the form had no field with this ID. A posted
            // empty string is kept as it is.
            if (_valueText == null)
            {
                this._valueText = this.valueVS;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            valueVS = _valueText;
            // The script library is skipped for Ajax use or when control scripts are globally
            // omitted.
            if (!IsAjax && !PageUtils.omitControlJsLibs)
            {
                JsUtils.RegisterJsLib(JsLibs.Controls.DatumDobaCasCena);
            }
        }

        /// <summary>
        /// Ulozi hodnotu do ViewState
        /// </summary>
        protected override object SaveViewState()
        {
            valueVS = this._valueText;
            return base.SaveViewState();
        }

        /// <summary>
        /// Nacte hodnotu z odeslaneho formulare, pripadne z ViewState.
        /// </summary>
        public void EnsureValue()
        {
            // Unlike LoadViewState, this overwrites any value already set in code.
            _valueText =Page.Request.Form[this.ID];
            if (_valueText == null) { _valueText = this.valueVS; }
        }

        /// <summary>
        /// Vykresli vstupni pole
        /// </summary>
        protected override void Render(HtmlTextWriter w)
        {
            // onEnter is implemented by writing onkeydown, so the two cannot both be set.
            if (!onkeydown.IsNullOrEmpty() && !onEnter.IsNullOrEmpty()) { throw new Exception("Lze nastavit jen jednu z udalosti onKeyDown nebo onEnter."); }
            if (!onEnter.IsNullOrEmpty()) onkeydown = 
                                              "BetJs.Utils.OnEnter(this, event, function(){" + onEnter + "});";

            tag = "input";
            noContent = true;
            // The input name equals ID, which is the key that OnInit and EnsureValue read from
            // Request.Form.
            setAtt("name", ID);
            setAtt("value", string.Format("{0}", _valueText));
            writeID = false;
            
            CssAttribute css = new CssAttribute(this.Class);
            if (this.Readonly)
            {
                // ReadonlyClass, when set, replaces the default "readonly" class rather than
                // adding to it.
                if (ReadonlyClass != null) css.Add(ReadonlyClass); else css.Add("readonly");
                setAtt("readonly", "readonly");
            }
            else
                css.Remove("readonly");
            // A subclass can set _defaultClass to null to skip this class.
            if (_defaultClass != null) css.Add(_defaultClass);

            css.Add("jDoba");
            this.Class = css.ToString();

            base.Render(w);
        }
    }
}
