/*
 * Maps a two-letter language code to a culture name by case-insensitive comparisons tried in turn,
 * returning at the first match.
 */
using GalviRen;

namespace Bet.JellyPot {
    public static class CultureUtils {
        // vrati podle ISO 639-1 retezec pro nastaveni jazykove kody (pokud 
        // nepozna, vrati "")    
        internal static string GetCultureName(string langName) {
            // Both "cz" and "cs" map to "cs-CZ", so either spelling of Czech is accepted.
            if (Strings.Compare(langName, "cz", Case.Insenzitive))
                return "cs-CZ";
            if (Strings.Compare(langName, "cs", Case.Insenzitive))
                return "cs-CZ";
            // "en" maps to the British culture.
            if (Strings.Compare(langName, "en", Case.Insenzitive))
                return "en-GB";
            if (Strings.Compare(langName, "de", Case.Insenzitive))
                return "de-DE";
            if (Strings.Compare(langName, "fr", Case.Insenzitive))
                return "fr-FR";
            if (Strings.Compare(langName, "es", Case.Insenzitive))
                return "es-ES";
            if (Strings.Compare(langName, "ru", Case.Insenzitive))
                return "ru-RU";
            if (Strings.Compare(langName, "sk", Case.Insenzitive))
                return "sk-SK";                                               
                    
            // Any code other than the eight listed ends here.
            return "";   
        }
    }
}
