/*
 * Renders a date text box: a disabled companion input, then the main input named ID, then a
 * calendar icon or a placeholder image. A hidden calendar table is appended to the page's ending
 * HTML. The value comes from an explicit setting, the posted field named ID, or view state, and it
 * is copied back to view state on save so it survives postbacks. OnPreRender writes the calendar
 * table and registers the client library before Render emits the inputs.
 */
using GalviRen;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using StrUtils = GalviRen.Strings;


namespace Bet.AppBase.UI {
    public abstract class ADatum : Div {
        public enum CalendarEnable { True, False, Always }

        // Je nasazen kalendář?
        public ADatum() {
            this.calendarEnable = CalendarEnable.True;
        }

        public CalendarEnable calendarEnable { get; set; }

        // Obsah js akce onblur.
        public string onblur { get { return getAtt("onblur"); } set { setAtt("onblur", value); } }
        // Obsah js akce onfocus.
        public string onfocus { get { return getAtt("onfocus"); } set { setAtt("onfocus", value); } }
        // data-dateRelativeTo
        public string dateRelativeTo { get { return getAtt("data-dateRelativeTo"); } set { setAtt("data-dateRelativeTo", value); } }

        public string onEnter { get; set; }
        public string onChange { get { return getAtt("data-onChange"); } set { setAtt("data-onChange", value); } }


        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);

            // Both True and Always emit the calendar table; only False skips it.
            if (calendarEnable != CalendarEnable.False) {
                WriteCalendarTag();
            }

            if (!this.IsAjax && !PageUtils.omitControlJsLibs) {
                JsUtils.RegisterJsLib(JsLibs.Controls.DatumDobaCasCena);
            }
        }


        // Vlastní hodnota prvku datum.
        public string ValueText {
            get {
                // The value is resolved once and cached. An explicit set value wins, then the
                // posted field named ID, then the value saved in view state, then an empty string.
                // Later reads return the cached string without looking at the form again.
                _valueText = _valueText
                    ?? Conv.ToString(this.Page.Request.Form[ID])
                    ?? this.valueVS
                    ?? "";
                return _valueText;
            }
            set { _valueText = value; }
        }
        protected string _valueText;

        protected string valueVS {
            get { return Conv.ToString(this.ViewState["value"]); }
            set { this.ViewState["value"] = value; }
        }


        public bool isValid {
            get {
                // A value is valid only if it parses as a date. An empty value is therefore not
                // valid, and a non-empty value that does not parse is neither valid nor empty.
                return Conv.CzDateToNullableDate(this.ValueText) != null;
            }
        }
        public bool isEmpty {
            get {
                return Strings.IsNullEmptyOrWhite(ValueText);
            }
        }

        public bool IsAjax { get; set; }

        protected override object SaveViewState() {
            // Saving the resolved value gives the view-state fallback in ValueText something to
            // return on a later request.
            valueVS = ValueText;
            return base.SaveViewState();
        }

        public bool Readonly {
            get { return Conv.ToBool(ViewState["readonly"]); }
            set { ViewState["readonly"] = value; }
        }

        protected string _defaultClass = "txDatum";
        protected string _defaultClassDen = "txDatumDen";

        protected override void Render(HtmlTextWriter w) {
            // Kontroly
            if (Strings.IsNullOrEmpty(onkeydown) == false && Strings.IsNullOrEmpty(onEnter) == false) {
                // onEnter is turned into onkeydown just below, so having both would lose one
                // handler; the check rejects that combination.
                throw new Exception("Lze nastavit jen jednu z udalosti onKeyDown nebo onEnter.");
            }
            if (Strings.IsNullOrEmpty(onEnter) == false) {
                onkeydown = "BetJs.Utils.OnEnter(this, event, function(){" + onEnter + "});";
            }


            string value = ValueText;
            string den = FormatUtils.ZkratkaDne((Conv.CzDateToNullableDate(ValueText)));
            string cls = this._defaultClassDen;
            if (Readonly) cls = CssUtils.AddClass(cls, "readonly");

            // This input is disabled, so browsers do not post it. Only the input named ID comes
            // back in the form.
            w.Write("<input type=\"text\" name=\"{0}Den\" class=\"{2}\" disabled=\"disabled\" value=\"{1}\" />", ID, den, cls);

            // The control itself becomes an input named ID, which is the field ValueText reads
            // back from the form.
            tag = "input";
            noContent = true;
            setAtt("type", "text");
            setAtt("name", ID);
            setAtt("value", value);

            CssAttribute css = new CssAttribute(Class);
            if (Readonly) {
                css.Add("readonly");
                setAtt("readonly", "readonly");
            } else {
                // Removing the class clears a readonly class left in Class when the control is no
                // longer read-only.
                css.Remove("readonly");
            }

            if (_defaultClass != null) {
                css.Add(_defaultClass);
            }
            css.Add("jDatum");
            Class = css.ToString();

            base.Render(w);

            // The icon passes ID, which matches the table id written by WriteCalendarTag. The
            // return keeps the placeholder below from also being written.
            if (calendarEnable != CalendarEnable.False && !Readonly) {
                string alt = TxtUtils.AppBaseText("AppBase/Calendar/Alt", "ikona kalendáře");
                string title = TxtUtils.AppBaseText("AppBase/Calendar/Title", "výběr data z kalendáře");
                w.Write("<img src=\"" + Glob.Current.AppPath + Glob.Current.AppBase_Path + "/img/calendar.gif\" width=\"16\" height=\"14\" onclick=\"BetJs.UI.Calendar.Show('" + ID + "');\" alt=\"" + alt + "\" title=\"" + title + "\" />");
                return;
            }

            // With Always and Readonly, a blank image of the same 16 by 14 size takes the icon's
            // place. With True and Readonly, nothing follows the input.
            if (calendarEnable == CalendarEnable.Always && Readonly) {
                w.Write("<img src=\"" + Glob.Current.AppPath + Glob.Current.AppBase_Path + "/img/nic.png\" width=\"16\" height=\"14\" />");
            }

        }

        /// <summary>
        /// Kalendář v HTML kódu vyplněný zkratkami pro den v měsíci.
        /// </summary>
        protected void WriteCalendarTag() {
            // The table is appended to a shared builder instead of being written inline. Its id,
            // ID plus "Calendar", ties it to this control.
            StringBuilder EndingHtmlCode = RenderUtils.EndingHtmlCodeStringBuilder;

            string endl = Environment.NewLine;
            EndingHtmlCode.AppendFormat("<div class=\"calendar\"><div class=\"calClose\" onclick=\"BetJs.UI.Calendar.Close(this);\">&nbsp;</div><table id=\"{0}Calendar\">", ID); EndingHtmlCode.Append(endl);
            EndingHtmlCode.Append("<tr class=\"calMonthName\"><td onclick=\"BetJs.UI.Calendar.PrevMonth(this, event);\" class=\"calPrevMonth\">&lt;&lt;</td><td colspan=\"5\" class=\"calMonthName\" ></td><td onclick=\"BetJs.UI.Calendar.NextMonth(this, event);\" class=\"calNextMonth\">&gt;&gt;</td></tr>"); EndingHtmlCode.Append(endl);
            string[] zkratky = FormatUtils.GetZkratkyDnu();
            // The header uses elements 1 to 6 of the array and puts element 0 in the last column.
            EndingHtmlCode.Append("<tr class=\"calDayName\"><td>" + zkratky[1] + "</td><td>" + zkratky[2] + "</td><td>" + zkratky[3] + "</td><td>" + zkratky[4] + "</td><td>" + zkratky[5] + "</td><td>" + zkratky[6] + "</td><td>" + zkratky[0] + "</td></tr>"); EndingHtmlCode.Append(endl);
            // Six rows of seven cells give 42 slots. Each cell passes i*7+j, so row 2, column 3
            // sends 17, and the last row gets the class calLastWeek.
            for (int i = 0; i < 6; i++) {
                string cls = "";
                if (i == 5) cls = " class=\"calLastWeek\"";
                EndingHtmlCode.AppendFormat("<tr{0}>", cls);
                for (int j = 0; j < 7; j++) {
                    EndingHtmlCode.AppendFormat("<td onclick=\"BetJs.UI.Calendar.DaySelect({0}, this, event);\"/>", i * 7 + j);
                }
                EndingHtmlCode.Append("</tr>"); EndingHtmlCode.Append(endl);
            }
            EndingHtmlCode.Append("</table></div>");
        }

    }
}
