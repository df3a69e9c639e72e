/*
 * Mail variant for HTML: it defaults to Html format, exposes the base body as plainBody and keeps
 * a separate htmlBody.
 */
using System.Net.Mail;
using System.Net.Mime;

using GalviRen;

namespace Bet.AppBase
{
	public class HtmlMail : Bet.AppBase.Mail
	{
		public HtmlMail() : base()
		{
            this.bodyFormat = Format.Html;
        }

		public string plainBody
		{
			get
			{
				return base.body;
			}
			set
			{
				base.body = value;
			}
		}

		public string htmlBody { get; set; }

	}
}
