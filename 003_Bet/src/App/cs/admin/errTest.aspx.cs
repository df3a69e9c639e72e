/*
 * Admin diagnostics page that lets a system administrator check error reporting and error-mail
 * delivery. Each load can first throw a test exception when the query key matches the configured
 * diagnostics key. It then requires sysadmin rights, rebuilds the table of configured LogMail
 * entries and the environment/version table, and clears the result labels. The buttons either
 * throw a real test exception, record a simulated error under one of three error targets, or send
 * a test mail through the LogMail entry chosen by radio button, with the outcome written through
 * PisVysledek.
 */
#region Using directives

using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Xml;
using System.Reflection;

using GalviRen;
using Bet.AppBase;
using Bet.AppBase.UI;
using Bet.JellyPot;
using Bet.JellyPot.UI;

#endregion

namespace Bet.JellyPot.Admin {
	public class ErrTest: Page {

		#region Deklarace

		// controls
		protected Elem divEmailsTable;
		protected Elem divNoEmails;
		protected Span lbMailTableContent;

		/// <summary>
		/// Receives the posted radio value in btMail_Click, in the "e-{index}" form written by
		/// WriteMailLogTable.
		/// </summary>
		protected Hidden hEd;
		protected Button btMail;

		protected Span lbVysledek, lbDetails;

		protected Button btError;
		protected Button btWrongTypeError, btUnvalidVarError, btCrawlerError;

		protected Span lbErrVysledek;

		protected Span lbVersionTable;
		#endregion

		#region Events

		/// <summary>
		/// Handlers are attached here, before the page raises postback events, so the button clicks
		/// reach them.
		/// </summary>
		override protected void OnInit(EventArgs e) {
			base.OnInit(e);

			// prepare form
			btError.Click += btError_Click;
			btWrongTypeError.Click += btWrongTypeError_Click;
			btUnvalidVarError.Click += btUnvalidVarError_Click;
			btCrawlerError.Click += btCrawlerError_Click;
			btMail.Click += btMail_Click;

		}

		override protected void OnLoad(EventArgs e) {
			PageUtils.Expires();

			// diagnostics key raises a test exception
			string secretKey = Conv.ToString(Page.Request.QueryString["k"]);
			// An empty or missing k skips the check entirely; because the throw comes before the
			// sysadmin check, a matching key alone is enough to raise the test exception.
			if (secretKey != "") {
				string keyValue = RuntimeConfig.Current.GetNodeValue("/Diagnostics/@key");
				if (secretKey == keyValue) {
					throw new CmsTestException();
				}
			}

			//secure page
			if (!Glob.User.rights.isSysAdmin) SecureUtils.DenyAdmin();

			// Both tables are rebuilt on every request, postbacks included; the labels are cleared
			// below because Load runs before the click handlers, which then write their results
			// over these blanks.
			WriteMailLogTable();
			WriteTableWithAppInfo();

			// second result
			lbVysledek.Text = "";
			lbDetails.Visible = false;
			lbDetails.Text = "";
			lbErrVysledek.Text = "";
		}

		protected void WriteMailLogTable() {
			StringBuilder sb = new StringBuilder();
			XmlNodeList nlMails = RuntimeConfig.Current.GetNodes("/Settings/Exceptions/LogMail");

			// With no LogMail nodes the table is hidden and the no-emails block shown instead, and
			// the builder stays empty.
			if (nlMails.Count > 0) {
				divEmailsTable.Visible = true;
				divNoEmails.Visible = false;

				for (int i = 0; i < nlMails.Count; i++) {

					XmlElement eMail = (XmlElement) nlMails[i];
					string forText = XmlUtils.AttributeNull(eMail, "for");
					// The raw for attribute, which may be null, is turned into display text by
					// ErrLogUtils.
					forText = ErrLogUtils.GetTargetsAsString(forText);

					sb.Append("<tr>");
					// The radio value is "e-" plus the node's position, e.g. the third LogMail
					// gives "e-2"; btMail_Click parses it back into the index TestujForm uses to
					// fetch the same node.
					sb.AppendFormat("<td><input type=\"radio\" name=\"ed\" value=\"e-{0}\" /></td>", i);
					sb.AppendFormat("<td>{0}</td>", forText);
					sb.AppendFormat("<td>{0}</td>", XmlUtils.Attribute(eMail, "smtp"));
					sb.AppendFormat("<td>{0}</td>", XmlUtils.Attribute(eMail, "to"));
					sb.Append("</tr>");
				}
			}
			else {
				divEmailsTable.Visible = false;
				divNoEmails.Visible = true;
			}

			lbMailTableContent.Text = sb.ToString();
		}

		protected void WriteTableWithAppInfo() {
			StringBuilder sb = new StringBuilder();
			sb.Append("<table class=\"aboutApp\">");
			sb.AppendFormat("<tr><th>{1}:</th><td colspan=\"3\">{0}</td></tr>", Environment.Version.ToString(), TextUtils.GetAdminText("ErrTest/Version/Net"));

			string xmlVersionNote = "SQL";
			xmlVersionNote = "XML";

			// typeof(TextFile) only selects which assembly's version row is written; the note is
			// appended after the version as " - XML".
			sb.Append(AssemblyVersionAsString(typeof(TextFile), xmlVersionNote));

			XmlElement eProject = (XmlElement) SiteConfig.Current.GetNode("/Project");

			sb.AppendFormat("<tr><th>{0}:</th><td colspan=\"3\">{1}</td></tr>", "project name", XmlUtils.Attribute(eProject, "name"));
			sb.AppendFormat("<tr><th>{0}:</th><td colspan=\"3\">{1}</td></tr>", "runMode", Glob.runMode);
			sb.AppendFormat("<tr><th>local path:</th><td colspan=\"3\">{0}</td></tr>", Glob.LocalAppPath);
			sb.AppendFormat("<tr><th>user-agent:</th><td colspan=\"3\">{0}</td></tr>", HttpContext.Current.Request.UserAgent);
			sb.AppendFormat("<tr><th>accept-language:</th><td colspan=\"3\">{0}</td></tr>", HttpContext.Current.Request.Headers["Accept-Language"]);
			sb.Append("</table>");

			lbVersionTable.Text = sb.ToString();
		}

		/// <summary>Vrátí informaci o verzi assembly</summary>
		/// <param name="t">Typ pro výběr assembly</param>
		protected string AssemblyVersionAsString(Type t, string versionNote) {
			AssemblyName an = Assembly.GetAssembly(t).GetName();
		
			// Assembly  Version
			//Build	Number of days since January 1, 2000 local time
			//Revision	Number of seconds since midnight local time (without taking into account time zone adjustments for daylight saving time), divided by 2

			// get build and revision

			DateTime buildTime;
			// Build gets the two-byte build number of the assembly, where the default build number is the number of days since January 1, 2000 local time.
			DateTime zeroTimeAsLocation = new DateTime(2000, 1, 1);
			// Version.Build counts days from 1/1/2000 and Revision counts two-second steps since
			// midnight; e.g. Build 100 and Revision 18000 give 10/4/2000 plus 36000 s, shown as
			// 10/4/2000 10:00:00.
			zeroTimeAsLocation = zeroTimeAsLocation.AddDays(an.Version.Build);
			buildTime = zeroTimeAsLocation.AddSeconds(an.Version.Revision * 2);

			// get versionNote
			if (versionNote != "") versionNote = " - " + versionNote;

			// Placeholders: 0 is the assembly name, 1 the version, 3 the " - note" suffix (empty
			// when no note), and 2 the build time in day/month/year form.
			return string.Format("<tr><th>{0}:</th><td>{1}{3}</td><td>{2:d/M/yyyy H:mm:ss}</td></tr>", an.Name, an.Version, buildTime, versionNote);
		}
		#endregion

		#region Test buttons

		/// <summary>
		/// Unlike the three buttons below, this throws for real, so the page's normal
		/// unhandled-error handling runs.
		/// </summary>
		private void btError_Click(Object sender, EventArgs e) {
			throw new CmsTestException();
		}

		private void btWrongTypeError_Click(Object sender, EventArgs e) {
			string originalError = TextUtils.GetAdminText("ErrTest/Err/ErrDetailWrongTypes");
			// Nothing is thrown here; a record carrying the test exception's type name and an
			// admin text as its message is passed to EvidujChybu under the WrongVarType target.
			ErrorStruct errInfo = new ErrorStruct(ErrType.Exception, "Bet.JellyPot.CmsTestException", originalError);
			ErrorUtils.EvidujChybu(errInfo, ErrorTarget.WrongVarType);

			lbErrVysledek.Text = TextUtils.GetAdminText("ErrTest/Err/WasInvokedWrongTypes");
			lbErrVysledek.AddClass("resultOk");
		}

		private void btUnvalidVarError_Click(Object sender, EventArgs e) {
			string originalError = TextUtils.GetAdminText("ErrTest/Err/ErrDetailUnvalidVars");
			ErrorStruct errInfo = new ErrorStruct(ErrType.Exception, "Bet.JellyPot.CmsTestException", originalError);
			// Same record shape as the wrong-type test, logged under the UnvalidVar target.
			ErrorUtils.EvidujChybu(errInfo, ErrorTarget.UnvalidVar);

			lbErrVysledek.Text = TextUtils.GetAdminText("ErrTest/Err/WasInvokedUnvalidVars");
			lbErrVysledek.AddClass("resultOk");
		}

		private void btCrawlerError_Click(Object sender, EventArgs e) {
			string originalError = TextUtils.GetAdminText("ErrTest/Err/ErrDetailCrawlers");
			ErrorStruct errInfo = new ErrorStruct(ErrType.Exception, "Bet.JellyPot.CmsTestException", originalError);
			// Same record shape again, logged under the Crawler target.
			ErrorUtils.EvidujChybu(errInfo, ErrorTarget.Crawler);

			lbErrVysledek.Text = TextUtils.GetAdminText("ErrTest/Err/WasInvokedCrawlers");
			lbErrVysledek.AddClass("resultOk");
		}

		private void btMail_Click(Object sender, EventArgs e) {
			string ed = Conv.ToStringN(Page.Request.Form["ed"]);
			hEd.Value = ed;
			// Text from position 2 drops the "e-" prefix, so "e-3" gives 3; with no radio selected
			// the -1 default reaches TestujForm, which reports no mail.
			int i = Conv.ToInt(Strings.Substring_ext(ed, 2), -1);
			TestujForm(i);
		}

		protected void TestujForm(int mIndex) {
			bool isUnvalid = true;
			string text = "";
			string details = null;

			XmlNodeList nlMails = RuntimeConfig.Current.GetNodes("/Settings/Exceptions/LogMail");
			XmlElement eMail = (XmlElement) nlMails[mIndex];
			// An index of -1 or one at or past the number of LogMail entries is reported as no
			// mail and nothing is sent.
			if (mIndex < 0 || mIndex >= nlMails.Count) {
				PisVysledek(TextUtils.GetAdminText("ErrTest/Email/NoMail"), null, Stav.Err);
				return;
			}

			string to = XmlUtils.Attribute(eMail, "to");
			// The to attribute must pass IsEmailList before any mail is built; otherwise the
			// rejected value is shown in brackets after the message.
			if (!Strings.IsEmailList(to)) {
				PisVysledek(string.Format(TextUtils.GetAdminText("ErrTest/Email/BadEmail") + "({0})", to), details, Stav.Err);
				return;
			}

			Mail mail = new Mail();
			mail.subject = TextUtils.GetAdminText("ErrTest/Email/MailSubject");
			mail.body = TextUtils.GetAdminText("ErrTest/Email/MailBody");
			// mail config
			mail.fromName = XmlUtils.Attribute(eMail, "fromName"); ;
			mail.from = XmlUtils.Attribute(eMail, "from");
			mail.to = to;

			// Any exception from building the SMTP settings or sending is caught, and its full
			// text becomes the details shown under the result.
			try {
				SmtpServerDefinition smtpSetting = new SmtpServerDefinition(eMail);
				smtpSetting.Send(mail);
			}
			catch (System.Exception ex) {
				isUnvalid = false;
				text = TextUtils.GetAdminText("ErrTest/Email/SendErr");
				details = ex.ToString();
			}

			if (isUnvalid) {
				PisVysledek(TextUtils.GetAdminText("ErrTest/Email/SendOk"), null, Stav.Ok);
			}
			else {
				PisVysledek(text, details, Stav.Err);
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Writes the main result text, colours it by state (resultOk or resultErr), and shows
		/// details only when some are given.
		/// </summary>
		protected void PisVysledek(string text, string details, Stav stav) {
			lbVysledek.Visible = true;
			lbVysledek.Text = text;

			switch (stav) {
				case Stav.Ok:
					lbVysledek.Class = "resultOk";
					break;
				case Stav.Err:
					lbVysledek.Class = "resultErr";
					break;
			}

			// For blank details lbDetails keeps the hidden, empty state set in OnLoad.
			if (!Strings.IsNullEmptyOrWhite(details)) {
				lbDetails.Visible = true; lbDetails.Text = details;
			}
		}

		protected enum Stav {
			Ok,
			Err,
		}

		#endregion

	}	// class
}	// namespace
