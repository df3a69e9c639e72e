namespace Bet.JellyPot
{
	/// <summary>
	/// Chybné třídění kolekce.
	/// </summary>
	public class CmsSortException : CmsException
	{
		public CmsSortException(string msg, params object[] args) : base(msg, args) { }
	}
}
