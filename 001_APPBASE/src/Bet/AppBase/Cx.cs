/*
 * Holds string key constants; Limiters uses an "Rp" prefix, unlike the "Cx" prefix of the others.
 */
namespace Bet.AppBase
{
	public class Cx
	{
		public const string User = "CxUser";
		public const string Expires = "CxAppBaseExpires";
		public const string HelpInx = "CxHelpInx";

		public const string Limiters = "RpLimiters";

		protected Cx() { }
	}
}
