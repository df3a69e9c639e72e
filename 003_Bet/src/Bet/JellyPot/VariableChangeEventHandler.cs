/*
 * Handler signatures for variable changes, each receiving the affected Variable.
 */
namespace Bet.JellyPot
{
    public delegate void VariableChangeEventHandler(Variable v);
    public delegate void VariableAfterChangeEventHandler(Variable v);
}
