/*
 * Renders an array of nullable decimals as a JavaScript or JSON array, handing each element to
 * JsoDecimalNullableValue so that null elements and numbers follow its rules.
 */
using GalviRen;
using System.Linq;


namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsoDecimalNullableArrayValue : JsValue
        {


            protected decimal?[] value { get; set; }


            public JsoDecimalNullableArrayValue(decimal?[] arr)
            {
                value = arr;
            }


            protected internal override string Code(bool compress, bool sortKeys, int level)
            {
                return CodeValue(value, compress);
            }


            protected internal override string CodeJson(bool compress, bool sortKeys, int level)
            {
                return CodeValueJson(value, compress);
            }


            internal static string CodeValue(decimal?[] a)
            {
                return CodeValue(a, true);
            }


            internal static string CodeValue(decimal?[] a, bool compress)
            {
                // A null array gives undefined here and null in CodeValueJson.
                if (a == null)
                    return "undefined";

                // A null element becomes undefined inside the JavaScript array; for example, {
                // 1.5m, null } gives "[1.5,undefined]" when compressed.
                return "[" + Strings.Join(arrSep(compress), a.Select((v) => JsoDecimalNullableValue.CodeValue(v)).ToArray()) + "]";
            }


            internal static string CodeValueJson(decimal?[] a)
            {
                return CodeValueJson(a, true);
            }


            internal static string CodeValueJson(decimal?[] a, bool compress)
            {
                if (a == null)
                    return "null";

                // In JSON a null element becomes null instead; for example, { 1.5m, null } gives
                // "[1.5, null]" without compress.
                return "[" + Strings.Join(arrJsonSep(compress), a.Select((v) => JsoDecimalNullableValue.CodeValueJson(v)).ToArray()) + "]";
            }


        }


    }
}
