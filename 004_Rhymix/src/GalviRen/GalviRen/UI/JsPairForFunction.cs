/*
 * Pairs a name with a JsFunction so the registry can emit it as a declaration built by
 * JsUtils.MakeDeclaration from the name and the function's code text; function must be non-null
 * when GetDeclaration runs.
 */
#pragma warning disable 1591

namespace Bet.AppBase.UI
{
    public class JsPairForFunction : IJsRegistrableCode
    {
        public string name { get; protected set; }
        public JsFunction function { get; protected set; }
        public JsPairForFunction(string name, JsFunction function)
        {
            this.name = name;
            this.function = function;
        }

        #region IJsRegistrableCode Members

        public string GetDeclaration()
        {
            return JsUtils.MakeDeclaration(this.name, this.function.code);
        }

        #endregion
    }
}
