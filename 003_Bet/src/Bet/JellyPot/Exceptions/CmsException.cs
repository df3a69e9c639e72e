/*
 * Common base of the Cms* exceptions, carrying a message and optionally an inner exception.
 */
using System;

namespace Bet.JellyPot
{
	/// <summary>
	/// Chyba JellyPotu; společný předek výjimek Cms*.
	/// </summary>
	public class CmsException : Exception
	{
		public CmsException() { }
		public CmsException(string msg) : base(msg) { }
		/// <summary>
		/// A call with only msg binds to the single-string overload instead, so braces in such a
		/// message stay literal.
		/// </summary>
		public CmsException(string msg, params object[] args) : base(String.Format(msg, args)) { }
		public CmsException(Exception inner, string msg) : base(msg, inner) { }
		public CmsException(Exception inner, string msg, params object[] args) : base(String.Format(msg, args), inner) { }
	}
}
