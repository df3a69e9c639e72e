/*
 * Publishes a text as a named JavaScript variable during Load. The text comes from textValue, or
 * from the language text file when textNode is set, and name must be non-blank.
 */
using System;
using System.Web.UI;
using GalviRen;
using Bet.AppBase;

namespace Bet.JellyPot.UI
{
    public class JsText : Control
    {

        public string name { get; set; }
        public string textValue { get; set; }
        public string textNode { get; set; }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            TextControlUtils.CheckTextNodeVsLanguages(this, textNode);
            string value = TextControlUtils.GetText(this, textValue, textNode);

            if (name == null || name.Trim() == "") throw new CmsArgumentException("Control JsText musí mít určen atribut name ({0}).", ControlUtils.AspContainer(this));
            AppBase.UI.JsUtils.RegisterJsVariable(name, value);
        }

    }

}
