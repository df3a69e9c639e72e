/*
 * Both constructors format msg with args through CmsException, so literal braces in msg must be
 * doubled.
 */
using System;

namespace Bet.JellyPot
{
	/// <summary>
	/// Hodnota neodpovídá formátu pole.
	/// </summary>
	public class CmsFormatException : CmsException
	{
		public CmsFormatException(string msg, params object[] args) : base(msg, args) { }
		public CmsFormatException(Exception inner, string msg, params object[] args) : base(inner, msg, args) { }
	}
}
