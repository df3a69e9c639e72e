/*
 * Renders an int as a number literal with int.ToString, producing the same text for JavaScript and
 * JSON; compress, sortKeys and level are ignored.
 */
namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsoIntValue : JsValue
        {


            protected int value { get; set; }


            public JsoIntValue(int value)
            {
                this.value = value;
            }


            protected internal override string Code(bool compress, bool sortKeys, int level)
            {
                // Calls value.ToString directly rather than CodeValue; both produce the same text,
                // so 42 gives "42".
                return value.ToString();
            }


            protected internal override string CodeJson(bool compress, bool sortKeys, int level)
            {
                return CodeValueJson(value);
            }


            [GalviRen.HasTest("TInt")]
            internal static string CodeValue(int v)
            {
                return v.ToString();
            }


            [GalviRen.HasTest("TIntJson")]
            internal static string CodeValueJson(int v)
            {
                return v.ToString();
            }


        }


    }
}
