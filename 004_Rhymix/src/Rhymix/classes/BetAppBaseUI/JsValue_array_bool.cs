/*
 * Renders a bool array as a JavaScript or JSON array literal, formatting each element with
 * JsoBoolValue and joining the results with the separator chosen by compress.
 */
using GalviRen;
using System.Linq;


namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsoBoolArrayValue : JsValue
        {


            protected bool[] value { get; set; }


            public JsoBoolArrayValue(bool[] arr)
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
            /// This overload has no compress parameter and always renders compressed, so new[] {
            /// true, false } gives "[true,false]".
            /// </summary>
            [HasTest("TABool")]
            internal static string CodeValue(bool[] a)
            {
                return CodeValue(a, true);
            }


            internal static string CodeValue(bool[] a, bool compress)
            {
                // A null array becomes undefined in JavaScript syntax, whereas CodeValueJson turns
                // it into null; an empty array gives "[]".
                if (a == null)
                    return "undefined";

                return "[" + Strings.Join(arrSep(compress), a.Select((v) => JsoBoolValue.CodeValue(v)).ToArray()) + "]";
            }


            [HasTest("TABoolJson")]
            internal static string CodeValueJson(bool[] a)
            {
                return CodeValueJson(a, true);
            }


            internal static string CodeValueJson(bool[] a, bool compress)
            {
                if (a == null)
                    return "null";

                // Without compress the separator is ", ", so { true, false } becomes "[true,
                // false]".
                return "[" + Strings.Join(arrJsonSep(compress), a.Select((v) => JsoBoolValue.CodeValueJson(v)).ToArray()) + "]";
            }


        }


    }
}
