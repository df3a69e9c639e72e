/*
 * Each constructor forwards to the matching CmsException one; a call with only a message string
 * binds to the plain overload and skips formatting.
 */
using System;

namespace Bet.JellyPot
{
	/// <summary>
	/// Chybné jméno proměnné, pole či cesty.
	/// </summary>
	public class CmsVariableNameException : CmsException
	{
		public CmsVariableNameException() { }
		public CmsVariableNameException(string msg) : base(msg) { }
		public CmsVariableNameException(string msg, params object[] args) : base(msg, args) { }
		public CmsVariableNameException(Exception inner, string msg, params object[] args) : base(inner, msg, args) { }
	}
}
