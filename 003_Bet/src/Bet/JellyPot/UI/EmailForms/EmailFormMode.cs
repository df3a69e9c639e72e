/*
 * E-mail form modes; SendEmail and Standard are aliases of Normal.
 */
namespace Bet.JellyPot.UI.EmailForms
{
    public enum EmailFormMode { Normal, CollectionOnly, SendEmail = Normal, Standard = Normal }
}
