/*
 * Reads the current spam name from the "s" query string parameter; the other static members take a
 * control path, variable name or nothing and return fixed values.
 */
using GalviRen;
using System.Web;
using System.Web.UI;


namespace Bet.JellyPot.Admin
{
    public class SpamMain
    {
        internal static string CurrentSpamName()
        {
            string result = Conv.ToStringN(HttpContext.Current.Request.QueryString["s"]);
            return result;
        }

        /// <summary>
        /// cestu mainControlu
        /// </summary>
        internal static string GetMainControl(string spamName)
        {
            return null;
        }

        internal static void SpammerPostback()
        {
        }

        internal static bool IsSpammerVariable(string varName)
        {
            return false;
        }
    }
}
