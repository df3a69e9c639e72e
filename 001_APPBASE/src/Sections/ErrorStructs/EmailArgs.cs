/*
 * Delegate signature for email event handlers, taking the sender and EmailEventArgs.
 */
using GalviRen;
using Bet.WebUtils;

namespace Bet.AppBase
{
    public delegate void EmailEventHandler(object sender, EmailEventArgs args);
}
