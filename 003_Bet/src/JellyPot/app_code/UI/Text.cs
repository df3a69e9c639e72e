using System;
using System.Web.UI;
using Bet.AppBase;
using System.Web.Script.Serialization;

namespace Bet.JellyPot.UI {
    /// <summary>
    /// Summary description for Text
    /// </summary>
    public class Text : Control, ILangPlainContainer {

        #region Atributy (statické)

        /// <summary>
        /// dynamický textový uzel - databázově vysvětlující textový uzel
        /// </summary>
        public string textValue { get; set; }

        /// <summary>
        /// statický textový uzel
        /// </summary>
        public string textNode { get; set; }

        /// <summary>
        /// jiný název pro textNode
        /// </summary>
        public string node { get { return textNode; } set { textNode = value; } }

        public string lang { get; set; }

        #endregion

        #region Control Methods

        protected override void OnLoad(EventArgs args) {
            base.OnLoad(args);

            TextControlUtils.CheckTextNodeVsLanguages(this, textNode);
        }

        protected override void Render(HtmlTextWriter w) {
            string val = TextControlUtils.GetText(this, textValue, textNode);
            if (val != null) {
                w.Write(val);
            }
        }

        #endregion Control Methods


    }
}
