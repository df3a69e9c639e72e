/*
 * Contract for a custom admin field that binds to a Variable and reports whether that variable
 * passes its validation.
 */
namespace Bet.JellyPot.Admin
{
    public interface ICustomField
    {
        void BindVariable(Variable v);

        bool Validate(Variable v);
    }
}
