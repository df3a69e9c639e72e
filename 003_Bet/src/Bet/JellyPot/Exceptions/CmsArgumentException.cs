/*
 * Exception for a wrong argument or control attribute; each constructor only hands its message,
 * format arguments and inner exception on to CmsException.
 */
using System;

namespace Bet.JellyPot
{
	/// <summary>
	/// Chybný argument či atribut controlu.
	/// </summary>
	public class CmsArgumentException : CmsException
	{
		public CmsArgumentException() { }
		public CmsArgumentException(string msg) : base(msg) { }
		public CmsArgumentException(string msg, params object[] args) : base(msg, args) { }
		public CmsArgumentException(Exception inner, string msg, params object[] args) : base(inner, msg, args) { }
	}
}
