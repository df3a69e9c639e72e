/*
 * Pageable collection whose items can be read by index as Variable objects.
 */
namespace Bet.JellyPot
{
    public interface IVarCollection : IPageableCol
    {
        Variable this[int idx] { get; }
    }
}
