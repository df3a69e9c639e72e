/*
 * Carries ready-made JavaScript into the registry; its declaration is that text unchanged, with no
 * name and no wrapping.
 */
#pragma warning disable 1591

namespace Bet.AppBase.UI
{
    public class JsRawCode : IJsRegistrableCode
    {
        public string value { get; protected set; }
        public JsRawCode(string code) { value = code; }

        #region IJsRegistrableCode Members

        public string GetDeclaration()
        {
            return value;
        }

        #endregion
    }
}
