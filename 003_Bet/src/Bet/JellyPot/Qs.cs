/*
 * Query-string parameter names for the redirect target and the action, plus the action value that
 * logs the user off.
 */
namespace Bet.JellyPot
{
    public static class Qs
    {
        public const string RedirectPage = "wiredirpath";
        public const string Action = "wiaction";

        public static class ActionValues
        {
            public const string LogOff = "logoff";
        }
    }
}
