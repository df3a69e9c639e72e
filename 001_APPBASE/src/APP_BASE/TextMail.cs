/*
 * Models an outgoing mail and converts it into a System.Net.Mail.MailMessage. The mail holds
 * addresses, a subject, a body in one of three formats, extra headers and attachments. Attachments
 * are either files read by path or streams produced by a delegate. ConvertToMailMessage opens each
 * stream and keeps it, so DisposeAttachments can close it afterwards. Sending is handed to
 * SmtpServerDefinition, which receives the Mail itself.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Mail;
using System.Net.Mime;

using GalviRen;

namespace Bet.AppBase
{
	public class Mail
	{
		/// <summary>
		/// Text sends one text/plain view. Html sends a text/plain view and a text/html view.
		/// HtmlOld sets Body directly as HTML with no alternate views.
		/// </summary>
		public enum Format
		{
			Html,
			Text,
			HtmlOld,
			/// <summary>
			/// Plain shares Text's value, so the two cannot be told apart at runtime.
			/// </summary>
			Plain = Text
		}

		public delegate System.IO.Stream GetAttContentStreamDelegate();

		protected List<MailAttachment> _atts;
		protected System.Collections.Specialized.NameValueCollection headers;

        public string subject { get; set; } 
		public string body { get; set; }

		/// <summary>
		/// The getter returns a new MailContent each time, so editing it leaves the mail unchanged.
		/// The setter copies both fields and throws on null.
		/// </summary>
		public MailContent content
		{
			get
			{
				return (new MailContent(subject, body));
			}
			set
			{
				subject = value.subject;
				body = value.body;
			}
		}

        /// <summary>
        /// Each address field is a comma-separated list that ConvertToMailMessage splits into
        /// separate recipients.
        /// </summary>
        public string to { set; get; } 
        public string cc { set; get; } 
        public string bcc { set; get; } 

        public string from {set; get; } 
        public string fromName { set; get; } 

        public string replyTo { set; get; } 

		public Mail.Format bodyFormat { get; set; }

		public void AddAttachment(string fullLocalName)
		{
			// The list is created on first use. GetAttachments, DisposeAttachments and the
			// conversion all treat a null list as no attachments.
			if (_atts == null) { _atts = new List<MailAttachment>(); }
			_atts.Add(new MailAttachment(fullLocalName));
		}

		[Obsolete("use AddAttachment (string attFileName, string fullLocalName, object newSyntax)", false)]
		public void AddAttachment(string fullLocalName, string attFileName)
		{
			if (_atts == null) { _atts = new List<MailAttachment>(); }
			_atts.Add(new MailAttachment(attFileName, fullLocalName, null));
		}

		/// <summary>
		/// newSyntax is never read. It only separates this overload, which takes the file name
		/// first, from the obsolete one that takes the path first.
		/// </summary>
		public void AddAttachment(string attFileName, string fullLocalName, object newSyntax)
		{
			if (_atts == null) { _atts = new List<MailAttachment>(); }
			_atts.Add(new MailAttachment(attFileName, fullLocalName, null));
		}

		public void AddAttachment(MailAttachment att)
		{
			if (_atts == null) { _atts = new List<MailAttachment>(); }
			_atts.Add(att);
		}

		public void AddAttachment(string attFileName, GetAttContentStreamDelegate getStreamDlg)
		{
			if (_atts == null) { _atts = new List<MailAttachment>(); }
			_atts.Add(new MailAttachment(attFileName, getStreamDlg));
		}

		public MailAttachment[] GetAttachments()
		{
			// Returns an empty array instead of null, and a copy, so callers cannot change the
			// stored list.
			if (_atts == null) { return new MailAttachment[0]; }
			return _atts.ToArray();
		}

		/// <summary>
		/// Closes streams opened during conversion. Attachments that were never opened hold a null
		/// stream and are skipped.
		/// </summary>
		internal void DisposeAttachments()
		{
			if (_atts == null) { return; }
			foreach (var a in _atts)
			{
				a.DisposeContentStream();
			}
		}

		public class MailAttachment 
		{
			public string fullLocalName { get; }

            [Obsolete("Use fullLocalName property instead.", false)]
			public string path { get { return fullLocalName; } } 
            public string name { get; }
            
			private System.IO.Stream contentStream;

			/// <summary>
			/// Set only by the delegate constructor; file attachments leave it null.
			/// </summary>
			private GetAttContentStreamDelegate GetContentStream { get; }

			internal System.IO.Stream OpenContentStream()
			{
				// Each call runs the delegate again and replaces the stored stream, so only the
				// latest stream is disposed later.
				this.contentStream = GetContentStream();
				return this.contentStream;
			}

			internal void DisposeContentStream()
			{
				if (contentStream != null)
				{
					contentStream.Dispose();
				}
				// Clearing the field means a second call does not dispose the same stream again.
				contentStream = null;
			}

			public MailAttachment(string fullLocalName)
			{
				this.fullLocalName = fullLocalName;
			}

			[Obsolete("Use MailAttachment (string fileName, string fullLocalName, object newSyntax).", false)]
			public MailAttachment(string fullLocalName, string fileName)
			{
				this.fullLocalName = fullLocalName;
				this.name = fileName;
			}

			public MailAttachment(string fileName, string fullLocalName, object newSyntax)
			{
				this.fullLocalName = fullLocalName;
				this.name = fileName;
			}

			public MailAttachment(string fileName, GetAttContentStreamDelegate getStreamDlg)
			{
				// A stream attachment has no file path to take a name from, so its name must be
				// given.
				if (Strings.IsNullOrEmpty(fileName)) { throw new ArgumentException("FileName cannot be null or empty.", "fileName"); }

				this.name = fileName;
				GetContentStream = getStreamDlg;
			}
		}

		public void AddHeader(string name, string value)
		{
			// Adding the same name twice keeps both values under one key.
			if (headers == null) { headers = new NameValueCollection(); }
			headers.Add(name, value);
		}

		public Mail()
		{
			// The default format is Text; HtmlMail switches it to Html.
			this.bodyFormat = Format.Text;
		}

		public bool Send(SmtpServerDefinition smtpServer)
		{
			return(smtpServer.Send(this, false));
		}

		public bool Send(SmtpServerDefinition smtpServer, bool dontThrowException)
		{
			return(smtpServer.Send(this, dontThrowException));
		}

		internal MailMessage ConvertToMailMessage()
		{
			MailMessage msg = new MailMessage();
			// An empty fromName gives an address-only sender. MailAddress throws if from is null
			// or empty.
			if (Strings.IsNullOrEmpty(fromName))
			{
				msg.From = new MailAddress(from);
			}
			else
			{
				msg.From = new MailAddress(from, fromName);
			}

			if (!Strings.IsNullOrEmpty(to))
			{
				// A value holding two comma-separated addresses adds two To entries. The same
				// splitting is used for Cc, Bcc and Reply-To.
				string[] a = Strings.SplitAndTrim(to, ",");
				foreach (string b in a) { msg.To.Add(b); }
			}

			if (!Strings.IsNullOrEmpty(cc))
			{
				string[] a = Strings.SplitAndTrim(cc, ",");
				foreach (string b in a) { msg.CC.Add(b); }
			}

			if (!Strings.IsNullOrEmpty(bcc))
			{
				string[] a = Strings.SplitAndTrim(bcc, ",");
				foreach (string b in a) { msg.Bcc.Add(b); }
			}

			if (!Strings.IsNullOrEmpty(replyTo))
			{
				string[] a = Strings.SplitAndTrim(replyTo, ",");
				foreach (string b in a) { msg.ReplyToList.Add(b); }
			}

			if (headers != null)
			{
				msg.Headers.Add(headers);
			}

			msg.Subject = subject;

			// A null body becomes an empty string for the alternate views; HtmlOld below uses body
			// as it is.
			string bodyStr = body ?? "";

			if (bodyFormat == Format.Text) 
			{
				// Text format gets a single UTF-8 text/plain view in quoted-printable.
				var altBody = AlternateView.CreateAlternateViewFromString(bodyStr, Encoding.UTF8, "text/plain");
				altBody.TransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable;
				msg.AlternateViews.Add(altBody);

			}
			else if (bodyFormat == Format.Html)
			{
                // An HtmlMail supplies both parts itself, with plainBody as the text view and
                // htmlBody as the HTML view. Both are Base64-encoded.
                if (this is HtmlMail htmlMail)
                {
                    var altHtmlBody = AlternateView.CreateAlternateViewFromString(htmlMail.plainBody ?? "", Encoding.UTF8, "text/plain");
                    altHtmlBody.TransferEncoding = TransferEncoding.Base64;
                    msg.AlternateViews.Add(altHtmlBody);

                    var htmlBody = AlternateView.CreateAlternateViewFromString(htmlMail.htmlBody ?? "", Encoding.UTF8, "text/html");
                    htmlBody.TransferEncoding = TransferEncoding.Base64;
                    msg.AlternateViews.Add(htmlBody);
                }
                else
                {
					// A plain Mail in Html format gets its text view by stripping tags from the
					// body. text/plain is added before text/html because mail clients prefer the
					// last alternative.
					var altHtmlBody = AlternateView.CreateAlternateViewFromString(HtmlUtils.RemoveAllTags(bodyStr), Encoding.UTF8, "text/plain");
					altHtmlBody.TransferEncoding = TransferEncoding.QuotedPrintable;
					msg.AlternateViews.Add(altHtmlBody);

					var htmlBody = AlternateView.CreateAlternateViewFromString(bodyStr, Encoding.UTF8, "text/html");
					htmlBody.TransferEncoding = TransferEncoding.QuotedPrintable;
					msg.AlternateViews.Add(htmlBody);
				}

            }
            else if (bodyFormat == Format.HtmlOld)
			{
				msg.BodyEncoding = Encoding.UTF8;
				msg.IsBodyHtml = true;
				msg.Body = body;
			}
			else
			{
				// Reached only for a Format value outside the defined members.
				throw new WrongImplementationException("Ex 171");
			}


            if (_atts != null)
            {
                foreach (MailAttachment ma in _atts)
                {
					// File attachments are read from their path. The rest call the delegate, and
					// the stream it opens stays open until DisposeAttachments.
					if (ma.fullLocalName != null)
					{
						Attachment a = new Attachment(ma.fullLocalName);
						if (!Strings.IsNullOrEmpty(ma.name))
						{
							a.Name = ma.name;
						}
						msg.Attachments.Add(a);
					}
					else
					{
						// The attachment's name becomes the content name shown for the stream.
						System.Net.Mail.Attachment att = new Attachment(ma.OpenContentStream(), ma.name);
						msg.Attachments.Add(att);
					}
                }
            }

			return(msg);
		}


	}
}
