/*
 * Declares the handler signature for admin button clicks, receiving the sender and an
 * AdminButtonClickEventArg.
 */
namespace Bet.JellyPot.Admin
{
    using System.Web.UI.WebControls;

    public delegate void AdminButtonClickEventHandler(object sender, AdminButtonClickEventArg args);
}
