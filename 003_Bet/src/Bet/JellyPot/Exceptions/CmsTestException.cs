namespace Bet.JellyPot
{
	/// <summary>
	/// Testovací výjimka (stránka errTest).
	/// </summary>
	public class CmsTestException : CmsException
	{
		public CmsTestException() { }
	}
}
