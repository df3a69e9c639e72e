/*
 * Supplies localized UI strings for search: a sentence stating the result count and the search
 * button label. Only a language named "en" gets English; every other language falls back to Czech.
 * The count sentences are HTML templates containing {phrase} and {count} placeholders, which this
 * class does not fill in.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using GalviRen;
using Bet.AppBase;

namespace Bet.JellyPot.UI
{
    internal class SearchTexts
    {

        internal static string ResultCount(Language lang, int count) {
            if (lang.name == "en") {
                return ResultCountEN(count);
            } else {
                return ResultCountCS(count);
            }
        }

        /// <summary>
        /// Czech needs three plural forms: a count above 4 uses the first template, 2 to 4 the
        /// second, and 1 the singular. For example, 3 selects the second template and 7 the first.
        /// The singular and zero templates have the number written in, with no {count} placeholder.
        /// A negative count matches no branch and returns null.
        /// </summary>
        protected static string ResultCountCS(int count) {
            string text = null; ;
            if (count > 4)
            {
                text = @"Na dotaz ""<span class=""searchPhrase"">{phrase}</span>"" bylo nalezeno <span class=""searchCount"">{count}</span> záznamů.";
            }
            else if (count > 1)
            {
                text = @"Na dotaz ""<span class=""searchPhrase"">{phrase}</span>"" byly nalezeny <span class=""searchCount"">{count}</span> záznamy.";
            }
            else if (count == 1)
            {
                text = @"Na dotaz ""<span class=""searchPhrase"">{phrase}</span>"" byl nalezen <span class=""searchCount"">1</span> záznam.";
            }
            else if (count == 0)
            {
                text = @"Na dotaz ""<span class=""searchPhrase"">{phrase}</span>"" nebyl nalezen <span class=""searchCount"">žádný</span> záznam.";
            }
            return text;
        }

        /// <summary>
        /// English uses only singular and plural, so 2 and above share one template. Zero writes
        /// "no result" in place of the number, and a negative count returns null.
        /// </summary>
        protected static string ResultCountEN(int count) {
            string text = null; ;
            if (count > 1) {
                text = @"There was found <span class=""searchCount"">{count}</span> results for ""<span class=""searchPhrase"">{phrase}</span>"".";
            } else if (count == 1) {
                text = @"There was found <span class=""searchCount"">{count}</span> result for ""<span class=""searchPhrase"">{phrase}</span>"".";
            } else if (count == 0) {
                text = text = @"There was found <span class=""searchCount"">no result</span> for ""<span class=""searchPhrase"">{phrase}</span>"".";
            }
            return text;
        }

        internal static string SearchButtonDesc(Language lang)
        {
            if (lang.name == "en") {
                return "Search";
            } else {
                return "Hledej";
            }
        }

    }
}
