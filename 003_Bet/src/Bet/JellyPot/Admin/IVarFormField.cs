/*
 * Contract for an admin form input that exposes its current string value and checks it against a
 * given CmsFieldType.
 */
namespace Bet.JellyPot.Admin
{
    public interface IVarFormField
    {
        string Value { get; }

        bool Validate(CmsFieldType ftype);
    }
}
