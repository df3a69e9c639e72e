/*
 * Read interface for a field's value in each language: raw, typed, formatted for the site or for
 * admin, and compared with another field.
 */
namespace Bet.JellyPot
{
    public interface IField
    {
        CmsFieldType Type { get; }
        Language[] GetLangs();
        string Value(Language lang);
        object RealValue(Language lang);
        string FormatedValue(Language lang, string formatName = null);
        string FormatedAdminValue(Language lang, string formatName);
        int CompareWith(Language lang, IField f);
    }
}
