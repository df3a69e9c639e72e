/*
 * Holds JavaScript function text that JsPairForFunction turns into a named declaration.
 */
#pragma warning disable 1591

namespace Bet.AppBase.UI
{
    public class JsFunction
    {
        public string code { get; protected set; }
        public JsFunction(string text)
        {
            code = text;
        }
        /// <summary>
        /// Uses string.Format, so literal JavaScript braces must be doubled.
        /// </summary>
        public JsFunction(string text, params object[] args)
        {
            code = string.Format(text, args);
        }
        public static explicit operator JsFunction(string s) { return new JsFunction(s); }
    }
}
