/*
 * Lets a type build the inner variable that exposes a field's sub-fields.
 */
namespace Bet.JellyPot
{
    internal interface ICompoundedType
    {
        Variable GetCompoundedVariable(Variable v, IField f);
    }
}
