/*
 * Wraps a JsObject so it can be used as a JsValue, passing compress, sortKeys and level unchanged
 * to the object's own Code or CodeJson.
 */
using GalviRen;


namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsObjectValue : JsValue
        {


            protected JsObject value { get; set; }


            public JsObjectValue(JsObject j)
            {
                value = j;
            }


            protected internal override string Code(bool compress, bool sortKeys, int level)
            {
                // The level is passed on as received, so the indentation depth is set by whichever
                // container called this.
                return value.Code(compress, sortKeys, level);
            }


            protected internal override string CodeJson(bool compress, bool sortKeys, int level)
            {
                return value.CodeJson(compress, sortKeys, level);
            }


        }


    }
}
