/*
 * Renders a string array as a JavaScript or JSON array literal, formatting each element with
 * JsoStringValueNew and joining the results with the separator chosen by compress.
 */
using GalviRen;
using System.Collections.Generic;
using System.Linq;


namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsoStringArrayValue : JsValue
        {


            protected string[] value { get; set; }


            public JsoStringArrayValue(string[] arr)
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
            /// This overload has no compress parameter and always renders compressed, with ","
            /// between elements.
            /// </summary>
            [HasTest("TAString")]
            internal static string CodeValue(string[] a)
            {            
                return CodeValue(a, true);
            }


            internal static string CodeValue(string[] a, bool compress)
            {
                // A null array renders as undefined and an empty one as "[]"; how each element,
                // including a null element, comes out is decided by JsoStringValueNew.CodeValue.
                if (a == null)
                    return "undefined";

                List<string> l = new List<string>();
                // Elements go through the JavaScript formatter here and through the JSON formatter
                // in CodeValueJson, so each element is formatted for the same syntax as the array
                // around it.
                foreach (string s in a)
                    l.Add(JsoStringValueNew.CodeValue(s));

                return "[" + Strings.Join(arrSep(compress), l.ToArray()) + "]";
            }


            [HasTest("TAStringJson")]
            internal static string CodeValueJson(string[] a)
            {
                return CodeValueJson(a, true);
            }


            internal static string CodeValueJson(string[] a, bool compress)
            {
                // A null array renders as null in JSON, matching the other JSON array renderers.
                if (a == null)
                    return "null";

                List<string> l = new List<string>();
                foreach (string s in a)
                    l.Add(JsoStringValueNew.CodeValueJson(s));

                return "[" + Strings.Join(arrJsonSep(compress), l.ToArray()) + "]";
            }


        }


    }
}
