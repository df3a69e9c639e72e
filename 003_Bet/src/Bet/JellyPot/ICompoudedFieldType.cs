/*
 * Lets a compound field type resolve a named sub-field into an IField.
 */
namespace Bet.JellyPot
{
    internal interface ICompoudedFieldType
    {
        IField GetField(string fieldName);
    }
}
