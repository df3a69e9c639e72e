/*
 * Renders a decimal as a number literal for both JavaScript and JSON, using a format that does not
 * depend on the current culture's separators.
 */
namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsoDecimalValue : JsValue
        {


            protected decimal value { get; set; }


            public JsoDecimalValue(decimal value)
            {
                this.value = value;
            }


            protected internal override string Code(bool compress, bool sortKeys, int level)
            {
                return CodeValue(value);
            }


            protected internal override string CodeJson(bool compress, bool sortKeys, int level)
            {
                return CodeValueJson(value);
            }


            [GalviRen.HasTest("TDecimal")]
            internal static string CodeValue(decimal v)
            {
                // A new NumberFormatInfo with the decimal separator set to "." keeps the output
                // readable as a JavaScript number even where the thread culture uses a comma;
                // 1234.50m becomes "1234.50", keeping the decimal's trailing zero.
                var nfi = new System.Globalization.NumberFormatInfo();
                nfi.NumberDecimalSeparator = ".";
                nfi.NumberGroupSeparator = "";
                return v.ToString(nfi);
            }


            [GalviRen.HasTest("TDecimalJson")]
            internal static string CodeValueJson(decimal v)
            {
                // Uses the same format as CodeValue, because JSON numbers share the JavaScript
                // number syntax.
                var nfi = new System.Globalization.NumberFormatInfo();
                nfi.NumberDecimalSeparator = ".";
                nfi.NumberGroupSeparator = "";
                return v.ToString(nfi);
            }


        }


    }
}
