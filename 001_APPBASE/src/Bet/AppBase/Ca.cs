/*
 * Holds string key constants; the protected constructor blocks direct instantiation.
 */
namespace Bet.AppBase
{
	public class Ca
	{
        public const string Rights = "Rights";
        public const string UserPrefs = "UserPrefs";

        protected Ca() { }
    }
}
