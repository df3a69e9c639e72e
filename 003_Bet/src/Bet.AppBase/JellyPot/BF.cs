using GalviRen;

namespace Bet.JellyPot
{
	/// <summary>
	/// Bity přístupových práv uživatele (Rights): editor, administrátor, systémový administrátor.
	/// </summary>
	internal static class BF
	{
		internal const Bits User = Bits.Bit0;
		internal const Bits Poweruser = Bits.Bit1;
		internal const Bits Administrator = Bits.Bit2;
	}
}
