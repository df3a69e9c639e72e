/*
 * Handler signature for e-mail form events, receiving the source object and EmailFormEventArgs.
 */
namespace Bet.JellyPot
{
    public delegate void EmailFormEventHandler(object o, EmailFormEventArgs e);
}
