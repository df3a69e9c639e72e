/*
 * Contract for a custom admin component that renders its menu as a string, given whether it sits
 * inside a group.
 */
namespace Bet.JellyPot.Admin
{
    public interface ICustomWriter
    {
        string WriteMenu(bool isInGroup);
    }
}
