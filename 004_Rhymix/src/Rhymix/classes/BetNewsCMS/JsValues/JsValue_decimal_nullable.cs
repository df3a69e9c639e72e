/*
 * Renders a nullable decimal: a value is formatted as in JsoDecimalValue, with a "." separator and
 * no grouping, while null becomes undefined in JavaScript and null in JSON.
 */
namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsoDecimalNullableValue : JsValue
        {


            protected decimal? value { get; set; }


            public JsoDecimalNullableValue(decimal? value)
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


            [GalviRen.HasTest("TDecimalNullable")]
            internal static string CodeValue(decimal? v)
            {
                // Null is checked first so that the cast to decimal below never runs on a missing
                // value.
                if (v == null)
                    return "undefined";
                var nfi = new System.Globalization.NumberFormatInfo();
                nfi.NumberDecimalSeparator = ".";
                nfi.NumberGroupSeparator = "";
                // For 0.5m the result is "0.5", whatever the thread culture is.
                return ((decimal)v).ToString(nfi);
            }


            [GalviRen.HasTest("TDecimalNullableJson")]
            internal static string CodeValueJson(decimal? v)
            {
                // JSON has no undefined, so a missing value becomes null here.
                if (v == null)
                    return "null";
                var nfi = new System.Globalization.NumberFormatInfo();
                nfi.NumberDecimalSeparator = ".";
                nfi.NumberGroupSeparator = "";
                return ((decimal)v).ToString(nfi);
            }


        }


    }
}
