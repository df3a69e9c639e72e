namespace Bet.JellyPot
{
	/// <summary>
	/// Chybná data v XML úložišti.
	/// </summary>
	public class CmsDataException : CmsException
	{
		public CmsDataException(string msg) : base(msg) { }
		public CmsDataException(string msg, params object[] args) : base(msg, args) { }
	}
}
