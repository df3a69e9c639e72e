/*
 * Renders an array of arbitrary JsValue elements, each through its own Code or CodeJson, so nested
 * objects and arrays can be combined. Unlike the scalar arrays, it passes sortKeys down and raises
 * the level by one for each element. When not compressed, it puts one element per line, indented
 * by two spaces per level.
 */
using GalviRen;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsObjectArrayValue : JsValue
        {


            protected JsValue[] values;


            public JsObjectArrayValue(JsValue[] values)
            {
                this.values = values;
            }


            public JsObjectArrayValue(JsObject[] values)
            {
                // Each JsObject goes through the implicit operator into a JsObjectValue, so
                // rendering later runs through that wrapper.
                this.values = new JsValue[values.Length];
                for (int i = 0; i < values.Length; i++)
                    this.values[i] = values[i];
            }


            protected internal override string Code(bool compress, bool sortKeys, int level)
            {
                if (values == null)
                    return "undefined";

                // Elements are rendered at level + 1, so their own nested content is indented one
                // step deeper than this array.
                List<string> vals = new List<string>();
                foreach (JsValue v in values)
                    vals.Add(v.Code(compress, sortKeys, level + 1));

                if (compress)
                {
                    return "[" + Strings.Join(",", vals.ToArray()) + "]";
                }
                else
                {
                    string sep = Environment.NewLine;
                    // At level 0 with elements 1 and 2, this yields "[", a newline, "  1,", a
                    // newline, "  2", a newline and "]"; the closing bracket is indented to this
                    // array's own level.
                    return "[" + sep + Strings.Repeat("  ", level + 1) + Strings.Join("," + sep + Strings.Repeat("  ", level + 1), vals.ToArray()) + sep + Strings.Repeat("  ", level) + "]";
                }
            }


            protected internal override string CodeJson(bool compress, bool sortKeys, int level)
            {
                if (values == null)
                    return "null";

                List<string> vals = new List<string>();
                foreach (JsValue v in values)
                    vals.Add(v.CodeJson(compress, sortKeys, level + 1));

                if (compress)
                {
                    return "[" + Strings.Join(",", vals.ToArray()) + "]";
                }
                else
                {
                    string sep = Environment.NewLine;
                    return "[" + sep + Strings.Repeat("  ", level + 1) + Strings.Join("," + sep + Strings.Repeat("  ", level + 1), vals.ToArray()) + sep + Strings.Repeat("  ", level) + "]";
                }
            }


        }


    }
}
