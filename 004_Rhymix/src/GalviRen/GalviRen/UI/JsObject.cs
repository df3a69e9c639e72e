/*
 * Builds a JavaScript object literal or a JSON object text from a key-to-JsValue map. Keys are set
 * through the write-only indexer, Add or AddRange, and a later value for the same key replaces the
 * earlier one. Rendering recurses: each value renders itself one level deeper, and the object
 * wraps the pieces in braces, either compact or indented. Code emits keys bare, while CodeJson
 * passes them through JsValue's JSON string encoder.
 */
using System;
using System.Collections.Generic;
using GalviRen;

namespace Bet.AppBase.UI
{
    public class JsObject
    {
        internal const string padChar = "  ";
        internal const string jsonPadChar = "  ";

        private Dictionary<string, JsValue> values;
        private bool compress {get;set;}

        public JsValue this[string key]
        {
            set { values[key] = value; }
        }

        public void Add(JsPair pair)
        {
            this[pair.key] = pair.value;
        }

        public void AddRange(JsObject j)
        {
            foreach (string key in j.values.Keys)
                this[key] = j.values[key];
        }

        public JsObject()
            : this(true)
        {
        }

        public JsObject(bool compress)
        {
            this.values = new Dictionary<string, JsValue>();
            this.compress = compress;
        }

        public string Code()
        {
            return Code(this.compress, false, 0);
        }

        /// <summary>
        /// level is the depth of this object; its members are indented level+1 units of padChar and
        /// its closing brace level units, so at level 0 with keys a and b the result is '{', '  a:
        /// …', '  b: …', '}' on four lines.
        /// </summary>
        internal string Code(bool compress, bool sortKeys, int level)
        {
            List<string> texts = new List<string>();
            foreach (string key in values.Keys)
            {
                string s = values[key].Code(compress, sortKeys, level + 1);
                if (compress)
                    texts.Add(string.Format("{0}:{1}", ToJsObjectKey(key), s));
                else
                    texts.Add(string.Format("{0}: {1}", ToJsObjectKey(key), s));
            }
            // Sorting runs on the rendered 'key:value' strings with the default string comparer,
            // so order follows the key text.
            if (sortKeys)
                texts.Sort();
            if (compress)
                return "{" + Strings.Join(",", texts.ToArray()) + "}";
            string newLine = System.Environment.NewLine;
            // With no keys this still gives an opening brace, a line holding only padding and the
            // closing brace, while the compressed form gives '{}'.
            return "{" + newLine + Strings.Repeat(padChar, level +1) + Strings.Join("," + newLine + Strings.Repeat(padChar, level + 1), texts.ToArray()) + newLine + Strings.Repeat(padChar, level) + "}";
        }

        /// <summary>
        /// Keys are written without quotes or escaping, so in Code output they must already be
        /// valid JavaScript property names.
        /// </summary>
        protected static string ToJsObjectKey(string s)
        {
            if (s == null)
                return "undefined";
            else
                return s;
        }

        public string CodeJson()
        {
            return CodeJson(this.compress, false, 0);
        }

        internal string CodeJson(bool compress, bool sortKeys, int level)
        {
            List<string> texts = new List<string>();
            foreach (string key in values.Keys)
            {
                string s = values[key].CodeJson(compress, sortKeys, level + 1);
                if (compress)
                    texts.Add(string.Format("{0}:{1}", ToJsonKey(key), s));
                else
                    texts.Add(string.Format("{0}: {1}", ToJsonKey(key), s));
            }
            if (sortKeys)
                texts.Sort();
            if (compress)
                return "{" + Strings.Join(",", texts.ToArray()) + "}";
            string newLine = System.Environment.NewLine;
            return "{" + newLine + Strings.Repeat(jsonPadChar, level + 1) + Strings.Join("," + newLine + Strings.Repeat(jsonPadChar, level + 1), texts.ToArray()) + newLine + Strings.Repeat(jsonPadChar, level) + "}";
        }

        protected static string ToJsonKey(string s)
        {
            if (s == null)
                return "null";
            else
                return JsValue.JsoStringValueNew.CodeValueJson(s);
        }
    }
}
