/*
 * Lists each defined email form with its SMTP server, sender, recipient and test-only state, and
 * sends a test message from a chosen form to its own recipient or to a typed address. OnLoad
 * writes the table rows as raw HTML with one radio button per form, and the button handler reads
 * that radio's posted value back to find the form. TestujForm checks the form and the target,
 * builds and sends the mail, and hands the outcome to PisVysledek. OnLoad hides the result labels
 * on every request, and the click handler runs after it, so only results from the current click
 * stay visible.
 */
using System;
using System.Text;
using System.Web;
using Bet.AppBase;
using Bet.AppBase.UI;
using Bet.JellyPot.UI;
using GalviRen;


namespace Bet.JellyPot.Admin {
	/// <summary>
	/// Třída pro zobrazení emailových formů a jejich odesílání na testovací adresu
	/// </summary>
	public class EmailTestPage : System.Web.UI.Page {

		#region controls
		protected Elem divFormList;
		protected Span lbTable;

		protected Elem divNoForm;

		protected Check chVlastniEmail;
		protected Input txVlastniMail;
		protected System.Web.UI.WebControls.Button btMail;
		protected Span lbTestWarn;

		protected Span lbVysledek;
		protected Span lbDetails;

		// hidden
		protected Hidden hEd;
		
		#endregion


		#region events
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			btMail.Click += btMail_Click;
		}
		
		protected override void OnLoad(EventArgs e) {
			// nestačí <meta> nastavené v admin/_Root.master
			PageUtils.Expires();
			
			// check rights
			if (!Glob.User.rights.isSysAdmin) SecureUtils.DenyAdmin();

			// mod fungování
			if (EmailFormDefinition.IsAnyFormDefined()) {
				divFormList.Visible = true;
				divNoForm.Visible = false;

				// sestavení řádků tabulky formulářů
				StringBuilder html = new StringBuilder();

				foreach (EmailFormDefinition fDef in EmailFormDefinition.GetAll()) {
					// formula sestavení stringu
					html.Append("<tr>");
					// The radio value is the form name with an "e-" prefix; btMail_Click depends
					// on this prefix to recognise the choice and strip it off.
					html.AppendFormat("<td><input type=\"radio\" name=\"ed\" value=\"e-{0}\" /></td>", fDef.name);
					html.AppendFormat("<td>{0}</td>", fDef.name);

					// server [odesilatel]
					string smtp = fDef.server.smtp;
					if (smtp == "") smtp = "&nbsp;";
					html.AppendFormat("<td>{0}</td>", smtp);

					// odesílatel [od]
					string fromName =
						fDef.CalculatedFromName(Glob.Lang) == ""
							? fDef.server.fromName
							: fDef.CalculatedFromName(Glob.Lang);
					string from = fDef.server.from;
					// A non-empty sender name wraps the address as "Name (address)"; with no name
					// from the form or the server, only the address is shown.
					if (fromName != "") from = string.Format("{0} ({1})", fromName, from);
					html.AppendFormat("<td>{0}</td>", from);

					// příjemce [komu] (v případě prázdného příjemce výrazný upozornění)
					string to = fDef.CalculatedTo(Glob.Lang);
					if (to == "") to = TextUtils.GetAdminText("EmailTest/ServerTable/Undefined");
					string cssTo = "";
					// The fallback text for an empty recipient goes through this check too, so it
					// also gets the warning class unless it forms a valid address list.
					if (!Strings.IsEmailList(to))
						cssTo = "resultWarn";
					html.AppendFormat("<td class=\"{1}\">{0}</td>", to, cssTo);

					// je komunikace omejena "testuje se"
					if (fDef.server.testOnly)
						html.AppendFormat("<td class=\"resultWarn\">{0}</td>", TextUtils.GetAdminText("EmailTest/ServerTable/TestOnly"));
					else html.AppendFormat("<td>{0}</td>", "&nbsp;");
					html.Append("</tr>");
				}

				// vypsání dostupných forem
				lbTable.Text = html.ToString();
			}
			else {
				// nejsou definovány žádné formuláře
				divFormList.Visible = false;
				divNoForm.Visible = true;
				}

			// skrytí výsledků
			lbDetails.Visible = false;
			lbVysledek.Visible = false;
			lbDetails.Visible = false;
			lbTestWarn.Visible = false;
		}

		private void btMail_Click(object sender, EventArgs e) {
			// jméno formuláře
			string ed = Conv.ToStringN(Page.Request.Form["ed"]);
			hEd.Value = ed;
			lbTestWarn.Visible = false;
			lbTestWarn.Text = TextUtils.GetAdminText("EmailTest/Simulation");

			bool existuje = false;
			// Only the first character is checked, without regard to case. For "e-Contact" (length
			// 9), the text from index 2, "Contact", is passed on. A value of two characters or
			// fewer skips this block and ends in the NoForm message.
			if (ed.Length > 2) {
				if (Strings.Compare(ed[0].ToString(), "e", Case.Insenzitive)) {
					TestujForm(Strings.Substring_ext(ed, 2));
					existuje = true;
					}
				}

			// nebyla splněna žádná (skrytá) podmínka - vyslal formulář, který neexistuje
			if (!existuje) {
				PisVysledek(TextUtils.GetAdminText("EmailTest/NoForm"), null, Stav.Err);
				}

			}
		#endregion


		// pokusí se odeslat email formu
		protected void TestujForm(string frmName) {
			// odesilač a zpráva (response)
			bool sendOk = true;
			string sendError = "";
			string sendErrors = null;

			// kontrola základní existence formu
			if (!EmailFormDefinition.IsExists(frmName)) {
				PisVysledek(TextUtils.GetAdminText("EmailTest/NoForm"), sendErrors, Stav.Err);
				return;
				}
			EmailFormDefinition fDef = EmailFormDefinition.GetDefinition(frmName);

			// cíl testu
			string to = fDef.CalculatedTo(Glob.Lang);
			// When the custom-address box is checked, the typed value replaces the form's own
			// recipient and is trimmed before validation.
			if (chVlastniEmail.Value)
				to = txVlastniMail.Value.Trim();

			// kontrola validity emailové schránky
			if (!Strings.IsEmailList(to)) {
				PisVysledek(string.Format(TextUtils.GetAdminText("EmailTest/BadEmail") + "({0})", to), sendErrors, Stav.Err);
				return;
				}

			// Vytvoření Mail objektu
			Mail mail = new Mail();
			mail.subject = string.Format(TextUtils.GetAdminText("EmailTest/MailSubject"), fDef.name);
			mail.body = TextUtils.GetAdminText("EmailTest/MailBody");
			fDef.FillInto(Glob.Lang, mail);
			// The recipient is assigned after FillInto, so the test target replaces any recipient
			// that call may have set.
			mail.to = to;

			// odesílání
			try {
				fDef.server.Send(mail);
				}
			catch (Exception ex) {
				sendOk = false;
				sendError = TextUtils.GetAdminText("EmailTest/SendErr");
				// The full exception text, including the stack trace, goes to the details label.
				sendErrors = ex.ToString();
				}

			// The test-only warning follows the server's flag and is shown after both success and
			// failure.
			lbTestWarn.Visible = fDef.server.testOnly;
			if (sendOk)
				PisVysledek(TextUtils.GetAdminText("EmailTest/SendOk"), null, Stav.Ok);
			else PisVysledek(sendError, sendErrors, Stav.Err);
			}


		protected enum Stav { Ok, Err }

		protected void PisVysledek(string text, string details, Stav stav) {
			lbVysledek.Visible = true;
			lbVysledek.Text = text;
			if (stav == Stav.Ok) lbVysledek.Class = "resultOk";
			else if (stav == Stav.Err) lbVysledek.Class = "resultErr";
			// Details appear only when they are not blank, so a call with null leaves them hidden,
			// as OnLoad set them.
			if (!Strings.IsNullEmptyOrWhite(details)) {
				lbDetails.Visible = true;
				lbDetails.Text = details;
				}
			}
		}
	}
