/*
 * Admin-only page listing every registration as an HTML table row with server name, valid-from
 * date, valid-to date and a valid or invalid marker, then putting all rows into one label.
 */
using System;
using System.Web;
using System.Web.UI;
using Bet.AppBase.UI;
using Bet.JellyPot;

namespace Bet.JellyPot.Admin
{
    public partial class LicencesPage : System.Web.UI.Page
    {
        protected override void OnLoad(EventArgs e)
        {
            PageUtils.Expires();
            if (!Glob.User.rights.isAdmin) SecureUtils.DenyAdmin();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            foreach (RegKey regPoz in RegUtils.GetAllRegistrations())
            {
                string isOkText = String.Format("<span class=\"validOk\">{0}</span>", TextUtils.GetAdminText("Registrations/Valid"));
                // The validity marker reflects the current moment, so a registration whose dates
                // have passed shows as invalid.
                if (!regPoz.isValidNow) isOkText = String.Format("<span class=\"validNok\">{0}</span>", TextUtils.GetAdminText("Registrations/Unvalid"));

                string validFrom = String.Format("{0:d.M.yyyy}", regPoz.validFrom);
                if (regPoz.isUnlimited) validFrom = "&nbsp;";

                // The stored end date is exclusive, so one day is subtracted for display; a stored
                // end on the 1st of a month shows as the last day of the previous month.
                string validTo = String.Format("{0:d.M.yyyy}", regPoz.validTo.AddDays(-1));
                if (regPoz.isValidToUnlimited) validTo = TextUtils.GetAdminText("Registrations/NoLimit");

                sb.AppendFormat("<tr><td class=\"c1\">{0}</td><td class=\"c2\">{1}</td><td class=\"c3\">{2}</td><td class=\"c4\">{3}</td></tr>",
                    regPoz.serverName, validFrom, validTo, isOkText);
            }

            lbVysledek.Text = sb.ToString();
        }
    }
}
