namespace Bet.JellyPot
{
	/// <summary>
	/// Registrace (licence) domény neplatí.
	/// </summary>
	public class CmsRegKeyExceptions : CmsException
	{
		public CmsRegKeyExceptions(string msg) : base(msg) { }
	}
}
