/*
 * Pairs a subject with a body; Mail.content converts to and from this pair.
 */
using GalviRen;

namespace Bet.AppBase
{
	public class MailContent
	{
		public string subject {get; set;}
		public string body {get; set;}

		public MailContent(){}
		
		public MailContent(string subject, string body)
		{
			this.subject = subject;
			this.body = body;
		}
	}
}
