/*
 * Serializable holder of one logging flag, which EmailQueue sets when it logs its own failures.
 */
using System;

namespace Bet.AppBase
{
	/// <summary>
	/// Class ErrorLogOptions.
	/// </summary>
	[Serializable()]
	public class ErrorLogOptions
	{
		private bool _directEmailSending;
		public bool directEmailSending { get { return _directEmailSending; } set { _directEmailSending = value; } }
	}
}
