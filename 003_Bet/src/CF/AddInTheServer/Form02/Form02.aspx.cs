/*
 * Handles an email-form submission. It fills the Czech contact subject and body texts with the
 * submitted data, attaches any uploaded files, and sends the message to a fixed recipient through
 * the server definition named "test".
 */
using Bet.JellyPot;
using System.Web;
using Bet.AppBase;
using GalviRen;

namespace Bet.JpTest {
	public class Form02Page : System.Web.UI.Page {
		public void SendPartner(object sender, EmailFormEventArgs args) {
			var mail = new Bet.AppBase.Mail();
			string texBase = "Forms/Contact";
			Bet.JellyPot.Language lang = Bet.JellyPot.Language.Get("cs");

			EmailFormData data = args.data;
			mail.subject = EmailFormUtils.FillString(TextUtils.GetText(lang, texBase + "/Subject"), data);
			mail.body = EmailFormUtils.FillString(TextUtils.GetText(lang, texBase + "/Body"), data);

			mail.to = "test2@mail.example";

			// When there are no attachments, this is null and the loop is skipped.
			var atts = data.GetAtts();
			if (atts != null) {
				foreach (var att in atts) {
					mail.AddAttachment(att.fileName, att.fullLocalName, null);
				}
			}

			var server = Bet.JellyPot.EmailServerDefinition.GetServer("test");
			server.Send(mail);
		}
	}
}
