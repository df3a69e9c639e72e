/*
 * Settable control id, its client id, and whether the id is written out.
 */
namespace Bet.JellyPot.UI
{
    public interface IControlAttsIdForClient
    {
         string idForClient { get; set; }
         bool writeID { get; set; }
         string ID { get; set; }
    }
}
