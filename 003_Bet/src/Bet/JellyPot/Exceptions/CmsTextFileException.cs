namespace Bet.JellyPot
{
	/// <summary>
	/// Textový soubor chybí nebo je chybný.
	/// </summary>
	public class CmsTextFileException : CmsException
	{
		public CmsTextFileException(string msg, params object[] args) : base(msg, args) { }
	}
}
