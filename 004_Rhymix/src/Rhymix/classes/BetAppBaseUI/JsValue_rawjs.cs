/*
 * Holds prebuilt JavaScript text from JsValue.ParseRaw and emits it verbatim from Code, ignoring
 * compress, sortKeys and level.
 */
using GalviRen;
using System;


namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsObjectRawValue : JsValue
        {


            protected string value { get; set; }


            public JsObjectRawValue(string raw)
            {
                value = raw;
            }


            protected internal override string Code(bool compress, bool sortKeys, int level)
            {
                return value;
            }


            protected internal override string CodeJson(bool compress, bool sortKeys, int level)
            {
                // Rendering as JSON always throws, because this text is in JavaScript syntax and
                // cannot be placed into JSON output.
                throw new Exception("Do JSON objektu nelze přidat raw sekvenci v syntaxi JsObjektu.");
            }


        }


    }
}
