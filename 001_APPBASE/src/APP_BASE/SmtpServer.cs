/*
 * Describes an SMTP server, built empty or from an XML node's attributes, and sends a Mail through
 * it. Send either fakes a result in test mode or calls SendInternal. SendInternal converts the
 * Mail, configures an SmtpClient from the stored settings and disposes the Mail's attachments
 * afterwards, even on failure. AddToQueue hands the Mail and this server to EmailQueue rather than
 * sending it. LogMailServerDefinition pairs one such server with sender and recipient addresses
 * read from the same node.
 */
using System;
using System.Net.Mail;
using System.Net;
using System.Xml;

using GalviRen;

namespace Bet.AppBase
{
	public class SmtpServerDefinition 
	{
		public string smtp {get; set;}
		public string userName { get; set; }
		public string pwd {get; set;}
		public bool useSsl { get; set; }
		public int port { get; set; }
		public bool testOnly { get; set; }

		public bool isEmpty 
		{
			// A test server counts as configured even without a host; otherwise an empty smtp
			// means no usable server.
			get { return (!testOnly && GalviRen.Strings.IsNullOrEmpty(smtp)); }
		}


		public SmtpServerDefinition() { }

		public SmtpServerDefinition(XmlNode x)
		{
			// A null node leaves every property at its default, giving an empty, non-test server.
			if (x == null) { return; }


			smtp = XmlUtils.Attribute(x, "smtp");
			port = Conv.ToInt(XmlUtils.Attribute(x, "port"));
			useSsl = Conv.ToBool(XmlUtils.Attribute(x, "useSsl"));
			userName = XmlUtils.Attribute(x, "userName");
			pwd = XmlUtils.Attribute(x, "pwd");
			testOnly = Conv.ToBool(XmlUtils.Attribute(x, "testOnly"));
		}

		public static SmtpServerDefinition GetTestServer()
		{
			return new SmtpServerDefinition() { testOnly = true };
		}


		protected bool SendInternal(Mail m, bool dontThrowException)
		{
			bool r = true;
			try
			{
				using (MailMessage mm = m.ConvertToMailMessage())
				{
					using (SmtpClient client = new SmtpClient())
					{
						client.UseDefaultCredentials = false;
						client.DeliveryMethod = SmtpDeliveryMethod.Network;

						client.Host = this.smtp;

						if (!Strings.IsNullOrEmpty(this.userName) && !Strings.IsNullOrEmpty(this.pwd))
						{
							client.Credentials = new NetworkCredential(this.userName, this.pwd);
						}

						if (port != 0)
						{
							client.Port = port;
						}

						client.EnableSsl = useSsl;

						if (useSsl)
						{
							// ServicePointManager is process-wide, so this choice of TLS 1.2
							// applies to every later connection in the process.
							ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

							if (port == 0)
							{
								client.Port = 587;
							}
						}

						try
						{
							client.Send(mm);
						}
						catch (Exception e)
						{
							r = false;
							if (!dontThrowException)
							{ throw e; }
						}
					}
				}
			}
			catch (Exception)
			{
				// Also reached by failures in ConvertToMailMessage and by the inner catch's
				// rethrow; with dontThrowException the method returns false instead.
				r = false;
				if (!dontThrowException)
				{ throw; }
			}
			finally
			{
				m.DisposeAttachments();
			}
			return (r);
		}

		public bool Send(Mail m)
		{
			return (Send(m, false));
		}

		public virtual bool Send(Mail m, bool dontThrowException)
		{
			if (this.testOnly)
			{
				Random r = new Random();
				// Next(5) yields 0 to 4, so about one call in five simulates a failure.
				if (r.Next(5) == 1)
				{
					if (dontThrowException)
					{ return false; }
					else
					{ throw new TestException("Simulovaná chyba odesílání"); }
				}
				else
				{ return true; }
			}
			else
			{ return SendInternal(m, dontThrowException); }
		}

		public virtual void AddToQueue(Mail m)
		{
			AddToQueue(m, null, null);
		}

		public virtual void AddToQueue(Mail m, EmailEventHandler sentCalback, object itemData)
		{
			EmailQueue.AddToQueue(m, this, sentCalback, itemData);
		}

	}

	/// <summary>
	/// Třída definující chovani zvolohovaného smtp serveru pro log maily
	/// </summary>
	public class LogMailServerDefinition
	{
		public SmtpServerDefinition server { get; protected set; }
		public string from { get; protected set; }
		public string fromName { get; protected set; }
		public string to { get; protected set; }

		public LogMailServerDefinition(XmlNode x)
		{
			server = new SmtpServerDefinition(x);
			// Unlike fromName, from and to are read straight from the attribute collection, so x
			// must be non-null and carry both.
			from = x.Attributes["from"].Value;
			fromName = XmlUtils.Attribute(x, "fromName");
			to = x.Attributes["to"].Value;
		}
	}

}
