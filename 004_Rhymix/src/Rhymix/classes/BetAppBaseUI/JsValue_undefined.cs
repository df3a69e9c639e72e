/*
 * Represents a missing value, produced by JsValue.undefined, that renders as the JavaScript
 * keyword undefined or, because JSON has no undefined, as null.
 */
using GalviRen;


namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsUndefinedValue : JsValue
        {


            protected internal override string Code(bool compress, bool sortKeys, int level)
            {
                return "undefined";
            }


            protected internal override string CodeJson(bool compress, bool sortKeys, int level)
            {
                return "null";
            }


        }


    }
}
