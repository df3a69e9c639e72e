/*
 * Wraps a JsValue so callers can pass plain values, arrays or JsObject instances where JSON text
 * is wanted, and renders them only through CodeJson. Each implicit operator hands its argument to
 * the protected constructor, which takes a JsValue, so the matching JsValue implicit conversion
 * picks the concrete wrapper.
 */
namespace Bet.AppBase.UI
{
    /// <summary>
    /// Umožňuje předávat hodnoty nedefinovaných typů a referenční typy.
    /// Užitečné pro placení jsonních hodnot do javascriptu...
    /// 
    /// umožňuje placení objektu JsObject a JsValue
    /// </summary>
    public class JsonValue
    {


        protected JsValue _value;


        /// <summary>
        /// The constructor is protected, so instances come only from the implicit conversions, from
        /// undefined or from subclasses.
        /// </summary>
        protected JsonValue(JsValue v) { _value = v; }


        public static implicit operator JsonValue(bool value) { return new JsonValue(value); }
        public static implicit operator JsonValue(int value) { return new JsonValue(value); }
        public static implicit operator JsonValue(long value) { return new JsonValue(value); }
        public static implicit operator JsonValue(decimal value) { return new JsonValue(value); }
        public static implicit operator JsonValue(string value) { return new JsonValue(value); }
        public static implicit operator JsonValue(bool[] value) { return new JsonValue(value); }
        public static implicit operator JsonValue(int[] value) { return new JsonValue(value); }
        public static implicit operator JsonValue(long[] value) { return new JsonValue(value); }
        public static implicit operator JsonValue(decimal[] value) { return new JsonValue(value); }
        public static implicit operator JsonValue(string[] value) { return new JsonValue(value); }
        public static implicit operator JsonValue(JsValue[] values) { return new JsonValue(values); }
        public static implicit operator JsonValue(JsObject[] values) { return new JsonValue(values); }


        /// <summary>
        /// Lets any existing JsValue, including raw JSON from ParseRawJson, be wrapped directly.
        /// </summary>
        public static implicit operator JsonValue(JsValue value) { return new JsonValue(value); }
        public static implicit operator JsonValue(JsObject j) { return new JsonValue(j); }


        /// <summary>
        /// Renders as null, because ToString uses JSON syntax.
        /// </summary>
        public static JsonValue undefined { get { return new JsonValue(JsValue.undefined); } }


        public override string ToString()
        {
            // Always renders compressed and unsorted at level 0; for example, a wrapped int array
            // { 1, 2 } gives "[1,2]".
            return _value.CodeJson(true, false, 0);
        }


    }


}
