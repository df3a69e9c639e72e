/*
 * Renders a nullable int: a present value is formatted with ToString, while a missing one becomes
 * undefined in JavaScript syntax and null in JSON, which has no undefined.
 */
namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        protected class JsoIntNullableValue : JsValue
        {


            protected int? value { get; set; }


            public JsoIntNullableValue(int? value)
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


            [GalviRen.HasTest("TIntNullable")]
            internal static string CodeValue(int? v)
            {
                // HasValue decides the branch; for 7 both methods return "7", and only a missing
                // value is rendered differently.
                if (v.HasValue)
                {
                    return v.ToString();
                }
                else return "undefined";
            }


            [GalviRen.HasTest("TIntNullableJson")]
            internal static string CodeValueJson(int? v)
            {
                // Same check as in CodeValue; only the text for the missing case changes.
                if (v.HasValue)
                {
                    return v.ToString();
                }
                else return "null";
            }


        }


    }
}
