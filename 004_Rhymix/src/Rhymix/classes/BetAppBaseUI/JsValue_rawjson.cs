/*
 * Holds prebuilt JSON text from JsValue.ParseRawJson and emits it verbatim from CodeJson, with no
 * reformatting by compress, sortKeys or level.
 */
using GalviRen;
using System;


namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsObjectRawJsonValue : JsValue
        {


            protected string value { get; set; }


            public JsObjectRawJsonValue(string raw)
            {
                value = raw;
            }


            protected internal override string Code(bool compress, bool sortKeys, int level)
            {
                // Rendering as JavaScript syntax always throws, so such a value also throws from
                // JsValue.ToString and works only inside JSON output.
                throw new Exception("Do JsObjektu objektu nelze přidat raw sekvenci v syntaxi JSON.");
            }


            protected internal override string CodeJson(bool compress, bool sortKeys, int level)
            {
                return value;
            }


        }


    }
}
