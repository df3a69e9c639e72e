/*
 * Defines the abstract base of a small value model that renders C# values either as JavaScript
 * literal text (Code) or as JSON text (CodeJson). Implicit conversions wrap each supported
 * primitive, nullable, array or JsObject in a nested subclass, so callers can pass plain values
 * where a JsValue is expected. Every subclass overrides both render methods, which take a compress
 * flag, a sortKeys flag and a nesting level. Container types pass the level down incremented by
 * one. Raw factories keep prebuilt text that can be emitted unchanged in only one of the two
 * syntaxes.
 */
using GalviRen;


namespace Bet.AppBase.UI
{
    /// <summary>
    /// Undefinovatelná javascriptová hodnota.
    /// Slouží pro webové šablony a zadávání json parametrů.
    /// Typ nese svoje vlastní zformátování pro
    /// placení do web stránky v javascriptovém textu (Code),
    /// stejně tak jako pro přímý výstup do formátu JSON (CodeJson).
    /// </summary>
    public abstract partial class JsValue
    {


        /// <summary>
        /// Level counts nesting depth from 0 and drives indentation when compress is false; the
        /// scalar and primitive-array subclasses ignore both it and sortKeys.
        /// </summary>
        protected internal abstract string Code(bool compress, bool sortKeys, int level);
        protected internal abstract string CodeJson(bool compress, bool sortKeys, int level);


        public static implicit operator JsValue(bool value) { return new JsoBoolValue(value); }
        public static implicit operator JsValue(int value) { return new JsoIntValue(value); }
        public static implicit operator JsValue(int? value) { return new JsoIntNullableValue(value); }
        public static implicit operator JsValue(long value) { return new JsoLongValue(value); }
        public static implicit operator JsValue(decimal value) { return new JsoDecimalValue(value); }
        public static implicit operator JsValue(decimal? value) { return new JsoDecimalNullableValue(value); }
        public static implicit operator JsValue(string value) { return new JsoStringValueNew(value); }
        public static implicit operator JsValue(bool[] value) { return new JsoBoolArrayValue(value); }
        public static implicit operator JsValue(int[] value) { return new JsoIntArrayValue(value); }
        public static implicit operator JsValue(int?[] value) { return new JsoIntNullableArrayValue(value); }
        public static implicit operator JsValue(long[] value) { return new JsoLongArrayValue(value); }
        public static implicit operator JsValue(decimal[] value) { return new JsoDecimalArrayValue(value); }
        public static implicit operator JsValue(decimal?[] value) { return new JsoDecimalNullableArrayValue(value); }
        public static implicit operator JsValue(string[] value) { return new JsoStringArrayValue(value); }
        /// <summary>
        /// Both array-of-values forms end in JsObjectArrayValue, which renders each element through
        /// that element's own Code or CodeJson rather than through a fixed scalar formatter.
        /// </summary>
        public static implicit operator JsValue(JsValue[] values) { return new JsObjectArrayValue(values); }
        public static implicit operator JsValue(JsObject[] values) { return new JsObjectArrayValue(values); }
        public static implicit operator JsValue(JsObject j) { return new JsObjectValue(j); }


        /// <summary>
        /// Returns a new instance on every read; it renders as undefined in JavaScript syntax and
        /// as null in JSON.
        /// </summary>
        public static JsValue undefined { get { return new JsUndefinedValue(); } }


        /// <summary>
        /// Text from ParseRaw can only be rendered with Code, and text from ParseRawJson only with
        /// CodeJson; the other method throws.
        /// </summary>
        public static JsValue ParseRaw(string s) { return new JsObjectRawValue(s); }
        public static JsValue ParseRawJson(string s) { return new JsObjectRawJsonValue(s); }


        protected static string arrSep(bool compress)
        {
            if (!compress)
                return ", ";
            else return ",";
        }


        /// <summary>
        /// Returns the same separators as arrSep; the JSON array renderers call this one.
        /// </summary>
        protected static string arrJsonSep(bool compress)
        {
            if (!compress)
                return ", ";
            else return ",";
        }


        /// <summary>
        /// Renders compressed JavaScript syntax, not JSON, so calling it on a value made by
        /// ParseRawJson throws.
        /// </summary>
        public override string ToString()
        {
            return Code(true, false, 0);
        }


    }


}
