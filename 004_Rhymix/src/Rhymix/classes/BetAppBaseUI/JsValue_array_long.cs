/*
 * Renders a long array as a JavaScript or JSON array literal, with each element formatted by
 * JsoLongValue and sortKeys and level ignored.
 */
using GalviRen;
using System.Linq;


namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsoLongArrayValue : JsValue
        {


            protected long[] value { get; set; }


            public JsoLongArrayValue(long[] arr)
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


            /// <summary>
            /// This overload has no compress parameter and always uses the compressed ","
            /// separator, so { 3, 4 } becomes "[3,4]".
            /// </summary>
            internal static string CodeValue(long[] a)
            {
                return CodeValue(a, true);
            }


            internal static string CodeValue(long[] a, bool compress)
            {
                // A null array renders as undefined here and as null in CodeValueJson; an empty
                // array gives "[]".
                if (a == null)
                    return "undefined";

                return "[" + Strings.Join(arrSep(compress), a.Select((v) => JsoLongValue.CodeValue(v)).ToArray()) + "]";
            }


            internal static string CodeValueJson(long[] a)
            {
                return CodeValueJson(a, true);
            }


            internal static string CodeValueJson(long[] a, bool compress)
            {
                if (a == null)
                    return "null";

                // Uncompressed JSON output separates elements with ", ", giving "[3, 4]".
                return "[" + Strings.Join(arrJsonSep(compress), a.Select((v) => JsoLongValue.CodeValueJson(v)).ToArray()) + "]";
            }


        }


    }
}
