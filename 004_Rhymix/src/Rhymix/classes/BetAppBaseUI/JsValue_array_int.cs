/*
 * Renders an int array as a JavaScript or JSON array literal, formatting each element through
 * JsoIntValue and ignoring sortKeys and level.
 */
using GalviRen;
using System.Linq;


namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsoIntArrayValue : JsValue
        {


            protected int[] value { get; set; }


            public JsoIntArrayValue(int[] arr)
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
            /// This overload has no compress parameter and always renders compressed, so { 1, 2 }
            /// becomes "[1,2]".
            /// </summary>
            [HasTest("TAInt")]
            internal static string CodeValue(int[] a)
            {
                return CodeValue(a, true);
            }


            internal static string CodeValue(int[] a, bool compress)
            {
                // A null array renders as undefined, while the JSON variant renders it as null; an
                // empty array renders as "[]".
                if (a == null)
                    return "undefined";

                return "[" + Strings.Join(arrSep(compress), a.Select((v) => JsoIntValue.CodeValue(v)).ToArray()) + "]";
            }


            [HasTest("TAIntJson")]
            internal static string CodeValueJson(int[] a)
            {
                return CodeValueJson(a, true);
            }


            internal static string CodeValueJson(int[] a, bool compress)
            {
                if (a == null)
                    return "null";

                // Uncompressed output puts a space after each comma, as in "[1, 2]".
                return "[" + Strings.Join(arrJsonSep(compress), a.Select((v) => JsoIntValue.CodeValueJson(v)).ToArray()) + "]";
            }


        }


    }
}
