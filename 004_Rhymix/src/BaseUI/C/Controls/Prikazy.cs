/*
 * Renders a bar of command buttons and wires them to a generated BtgPrikaz script function. At
 * most one Left and one LeftSecond command are placed on the left. The remaining commands go
 * right: one becomes a default button, two may become a button pair, and anything else becomes a
 * select with a "go" button. On postback, OnInit reads the chosen command's Value from the
 * btgPrikazAkce form field, and OnLoad raises onSubmit when it is non-zero. Disabled commands are
 * saved to ViewState at PreRender and restored at Load, before onSubmit fires.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GalviRen;

namespace Bet.AppBase.UI {
    /// <summary>
    /// One command: Value identifies it on the client and in the postback, so a Value of 0 collides
    /// with the select's "go" path in BtgPrikaz.
    /// </summary>
    public class Prikaz {

        public string text { get; set; }
        public string textSrc { get; set; }
        public int Value { get; set; }
        public string OnClick { get; set; }
        public Position position { get; set; }
        public bool Enabled { get; set; }
        protected string _visibleMode = null;
        public string visibleMode {
            get { return Conv.ToStringN(_visibleMode); }
            set { _visibleMode = value; }
        }

        protected string _class = null;
        public string Class {
            get {
                // The leading space lets Class append straight after "but". For example, "danger"
                // yields class="but danger", and an unset class yields "but".
                if (_class != null && _class != "") return " " + _class;
                return "";
            }
            set { _class = value; }
        }

        public string title { get; set; }
        public string titleSrc { get; set; }

        /// <summary>
        /// A set textSrc is looked up and overrides text; GetTitle does the same for titleSrc and
        /// title.
        /// </summary>
        internal string GetText() {
            if (textSrc != null) return Texts.Get(textSrc);
            return text;
        }

        internal string GetTitle() {
            if (titleSrc != null) return Texts.Get(titleSrc);
            return title;
        }

        public enum Position {
            Right, Left, LeftSecond, Second
        }
        public Prikaz() {
            position = Position.Right;
            Enabled = true;
        }


    }

    /// <summary>
    /// Child markup elements are parsed into the prikazy list property.
    /// </summary>
    [System.Web.UI.ParseChildren(true, "prikazy")]
    public class Prikazy : System.Web.UI.Control {

        protected List<Prikaz> _prikazy = null;
        public List<Prikaz> prikazy { get { return _prikazy; } }

        protected int _value = 0;
        public int Value { get { return _value; } }

        public event EventHandler onSubmit;
        public string onBeforeSubmit { get; set; }

        /// <summary>
        /// Returns the first command with a matching Value, or null when none matches.
        /// </summary>
        protected Prikaz GetById(int id) {
            Prikaz value = null;
            foreach (var p in prikazy) {
                if (p.Value == id) {
                    value = p;
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// Converts the enum member to int, so a command is addressed by the enum whose numeric
        /// value equals its Value.
        /// </summary>
        public Prikaz this[Enum akce] {
            get { return this.GetById(Conv.ToInt(akce)); }
        }

        public void EnableAll() {
            EnableAll(true);
        }

        protected void EnableAll(bool state) {
            foreach (var p in prikazy) {
                p.Enabled = state;
            }
        }

        public void DisableAll() {
            EnableAll(false);
        }

        public Prikazy() : base() {
            _prikazy = new List<Prikaz>();
        }


        protected string _goText = null;

        protected override void OnInit(EventArgs e) {
            _goText = TxtUtils.AppBaseText("AppBase/Go", "jdi");
            // A missing or empty field converts to 0, which means no command was chosen.
            _value = Conv.ToInt(Page.Request.Form["btgPrikazAkce"]);
        }
        protected override void OnLoad(EventArgs e) {
            LoadEnabled();
            // Runs after LoadEnabled, so handlers see the Enabled state restored from the previous
            // request.
            if (onSubmit != null && Value != 0) onSubmit(this, new EventArgs());
        }

        protected override void CreateChildControls() {

        }
        protected override void OnPreRender(EventArgs e) {
            JsUtils.RegisterJs(GenerateJs());
            JsLibs.Controls.ControlsMain.Register();
            SaveEnabled();

        }

        /// <summary>
        /// Stores only the Values of disabled commands. An empty array means all are enabled.
        /// </summary>
        protected void SaveEnabled() {
            var arr = new List<int>();
            foreach (var p in prikazy) {
                if (!p.Enabled) arr.Add(p.Value);
            }
            ViewState["enable"] = arr.ToArray();
        }

        /// <summary>
        /// With no saved array, for example on a first request, the Enabled values from markup and
        /// code are kept.
        /// </summary>
        protected void LoadEnabled() {
            var arr = (int[])ViewState["enable"];
            if (arr != null) {
                foreach (var p in prikazy) {
                    p.Enabled = !Arr.Contains<int>(arr, p.Value);
                }
            }
        }


        protected override void Render(System.Web.UI.HtmlTextWriter w) {
            var prikazyLeft = new List<Prikaz>();
            var prikazyLeftSecond = new List<Prikaz>();
            var prikazyRight = new List<Prikaz>();

            foreach (var p in prikazy) {
                if (!p.Enabled) continue;
                if (!VisibleMode.MeetMode(p.visibleMode)) continue;

                // Only the first Left and the first LeftSecond command are kept in their slots;
                // any further Left or LeftSecond command falls through to the right side.
                if (p.position == Prikaz.Position.Left && prikazyLeft.Count == 0) {
                    prikazyLeft.Add(p);
                    continue;
                }
                if (p.position == Prikaz.Position.LeftSecond && prikazyLeftSecond.Count == 0) {
                    prikazyLeftSecond.Add(p);
                    continue;
                }
                prikazyRight.Add(p);

            }
            // A lone LeftSecond command is promoted to the primary left slot.
            if (prikazyLeft.Count == 0 && prikazyLeftSecond.Count > 0) {
                prikazyLeft = new List<Prikaz>(prikazyLeftSecond);
                prikazyLeftSecond = new List<Prikaz>();
            }

            w.Write("<p class=\"prikazy\">");
            if (prikazyLeft.Count > 0) {
                var p = prikazyLeft[0];
                var prTitle = p.GetTitle();
                var title = Strings.IsNullOrEmpty(prTitle) ? "" : string.Format(" title=\"{0}\"", prTitle);

                w.Write(string.Format("<span class=\"fL\"><input type=\"button\" class=\"but{2}\" onclick=\"BtgPrikaz({0});\" value=\"{1}\"{3} />", p.Value, p.GetText(), p.Class, title));
                if (prikazyLeftSecond.Count > 0) {
                    var q = prikazyLeftSecond[0];
                    var pr2Title = q.GetTitle();
                    var title2 = Strings.IsNullOrEmpty(pr2Title) ? "" : string.Format(" title=\"{0}\"", pr2Title);
                    w.Write(string.Format("&nbsp;<input type=\"button\" class=\"but{2}\" onclick=\"BtgPrikaz({0});\" value=\"{1}\"{3} />", q.Value, q.GetText(), q.Class, title2));

                }
                w.Write("</span>");
            }

            w.Write("<span class=\"fR\">");
            int left = 0;
            // With exactly two right commands, left picks the plain button shown first. If only
            // the first is Second, left is 1 and item 1 becomes the default; if only the second is
            // Second, left is 2 and item 0 becomes the default. If both or neither are Second,
            // left stays 0 and the select is used.
            if (prikazyRight.Count == 2) {
                if (prikazyRight[0].position == Prikaz.Position.Second) left = 1;
                if (prikazyRight[1].position == Prikaz.Position.Second) {
                    int x = left;
                    if (left == 0) left = 2;
                    if (x == 1) left = 0;
                }

            }

            // The button at index 2 - left is the other one of the pair and gets the default
            // class.
            if (left > 0) {
                var p = prikazyRight[left - 1];
                {
                    var prTitle = p.GetTitle();
                    var title = Strings.IsNullOrEmpty(prTitle) ? "" : string.Format(" title=\"{0}\"", prTitle);

                    w.Write(string.Format("<input type=\"button\" class=\"but{2}\" onclick=\"BtgPrikaz({0});\" value=\"{1}\"{3} />", p.Value, p.GetText(), p.Class, title));
                }
                w.Write("&nbsp;");
                {
                    p = prikazyRight[2 - left];
                    var prTitle = p.GetTitle();
                    var title = Strings.IsNullOrEmpty(prTitle) ? "" : string.Format(" title=\"{0}\"", prTitle);

                    w.Write(string.Format("<input type=\"button\" class=\"but default{2}\" onclick=\"BtgPrikaz({0});\" value=\"{1}\"{3} />", p.Value, p.GetText(), p.Class, title));
                }
            } else
                if (prikazyRight.Count > 1) {
                // Option values are command Values. BtgPrikaz(0) tells the script to read the
                // chosen one from this select.
                w.Write("<select name=\"btgPrikazSelect\" size=\"1\">");
                foreach (var p in prikazyRight) {
                    w.Write(string.Format("<option value=\"{0}\">{1}</option>", p.Value, p.GetText()));
                }
                w.Write("</select>&nbsp;");
                w.Write(string.Format("<input type=\"button\" class=\"but default\" onclick=\"BtgPrikaz(0);\" value=\"{0}\" />", _goText));
            } else
                    if (prikazyRight.Count > 0) {
                var p = prikazyRight[0];
                    var prTitle = p.GetTitle();
                var title = Strings.IsNullOrEmpty(prTitle) ? "" : string.Format(" title=\"{0}\"", prTitle);

                w.Write(string.Format("<input type=\"button\" class=\"but default{2}\" onclick=\"BtgPrikaz({0});\" value=\"{1}\"{3} />", p.Value, p.GetText(), p.Class, title));
            }
            w.WriteLine("</span>&nbsp;</p>");
            // This field is read back in OnInit as the chosen command.
            w.WriteLine("<input type=\"hidden\" name=\"btgPrikazAkce\" />");

        }

        /// <summary>
        /// Builds BtgPrikaz(a). Each command's OnClick expression may veto or redirect it: true or
        /// undefined keeps a, false becomes 0 and stops, and a number replaces a. onBeforeSubmit is
        /// then applied the same way, and a non-zero result is passed to
        /// BetJs.Controls.Prikazy.Run.
        /// </summary>
        protected string GenerateJs() {
            var _ = Environment.NewLine;
            var s = new StringBuilder();
            s.Append("function BtgPrikaz(a) {" + _);
            // a is 0 only for the select's "go" button, so the chosen option value is read here.
            s.Append("\tif (a == 0) a = BetJs.Utils.ComboGet(document.forms[0].btgPrikazSelect);" + _);
            s.Append("\tvar ok = a;" + _);
            foreach (var p in prikazy) {
                if (!Strings.IsNullOrEmpty(p.OnClick))
                    s.AppendFormat("\tif (a == {0}) ok = {1};{2}", p.Value, p.OnClick, _);
            }
            // Only true maps back to a; false stays false and Number(false) gives 0, which
            // cancels.
            s.Append("\tif (typeof(ok) === 'boolean') if (ok) ok = a;" + _);
            s.Append("\tif (typeof(ok) === 'undefined') ok = a;" + _);
            s.Append("\tok = Number(ok);" + _);
            // onBeforeSubmit is evaluated only when no OnClick handler has already cancelled.
            if (!Strings.IsNullOrEmpty(onBeforeSubmit)) {
                s.Append("\tif (ok != 0) {" + _);
                s.AppendFormat("\t\tok = {0};{1}", onBeforeSubmit, _);
                s.Append("\t\tif (typeof(ok) === 'boolean') if (ok) ok = a;" + _);
                s.Append("\t\tif (typeof(ok) === 'undefined') ok = a;" + _);
                s.Append("\t\tok = Number(ok);" + _);
                s.Append("\t}" + _);
            }
            s.Append("\tif (ok != 0) BetJs.Controls.Prikazy.Run(ok);" + _);
            s.Append("}" + _);
            s.Append(_);

            return s.ToString();
        }

    }
}
