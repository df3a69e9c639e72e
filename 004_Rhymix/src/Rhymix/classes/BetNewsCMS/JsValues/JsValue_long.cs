/*
 * Renders a long as a number literal through long.ToString, giving the same text in JavaScript and
 * JSON and ignoring compress, sortKeys and level.
 */
namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsoLongValue : JsValue
        {


            protected long value { get; set; }


            public JsoLongValue(long value)
            {
                this.value = value;
            }


            protected internal override string Code(bool compress, bool sortKeys, int level)
            {
                // Delegates to the static formatter, so the instance path and the static overloads
                // share one formatting step.
                return CodeValue(value);
            }


            protected internal override string CodeJson(bool compress, bool sortKeys, int level)
            {
                return CodeValueJson(value);
            }


            [GalviRen.HasTest("TLong")]
            internal static string CodeValue(long v)
            {
                return v.ToString();
            }


            [GalviRen.HasTest("TLongJson")]
            internal static string CodeValueJson(long v)
            {
                return v.ToString();
            }


        }


    }
}
