/*
 * Its single constructor always formats msg with args through CmsException.
 */
namespace Bet.JellyPot
{
	/// <summary>
	/// Proměnná neexistuje.
	/// </summary>
	public class CmsVariableNotFoundException : CmsException
	{
		public CmsVariableNotFoundException(string msg, params object[] args) : base(msg, args) { }
	}
}
