// Stand-in for Google's ad service (AdWords): the registration check the admin login calls is not in the code; this one does nothing.
namespace Bet.JellyPot.Admin {
/// <summary>
/// Zástupce: ověření registrace u reklamní služby AdWords (Google) volané při přihlášení
/// do administrace v kódu není; zde nedělá nic.
/// </summary>
public static class AdwordsUtils {

	public static void VerifyRegistration() {
	}

}
}
