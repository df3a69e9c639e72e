/*
 * Carries the outcome of a queued send to its callback: the mail, the caller's data, a success
 * flag, any exception, the attempt count and whether the send was forced.
 */
using System;

namespace Bet.AppBase
{
	public class EmailEventArgs
	{
		public Mail mail { get; protected set; }
		public object itemData { get; protected set; }
		public bool success { get; protected set; }
		public Exception innerException { get; protected set; }
		public bool immediatily { get; protected set; }
		public int hopsCount { get; protected set; }

		public EmailEventArgs(Mail mail, object itemData, bool success, Exception innerException, int hopsCount, bool immediatily)
		{
			this.mail = mail;
			this.itemData = itemData;
			this.success = success;
			this.innerException = innerException;
			this.hopsCount = hopsCount;
			this.immediatily = immediatily;
		}
	}
}
