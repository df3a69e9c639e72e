/*
 * Renders a single bool as the lowercase literal true or false, which is the same text in
 * JavaScript and JSON, so both render methods give identical output.
 */
namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsoBoolValue : JsValue
        {


            protected bool value { get; set; }


            public JsoBoolValue(bool value)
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


            [GalviRen.HasTest("TBool")]
            internal static string CodeValue(bool v)
            {
                // The literals are spelled out instead of using bool.ToString, which would give
                // "True" or "False" with a capital letter.
                if (!v)
                    return "false";
                else return "true";
            }


            [GalviRen.HasTest("TBoolJson")]
            internal static string CodeValueJson(bool v)
            {
                if (!v)
                    return "false";
                else return "true";
            }


        }


    }
}
