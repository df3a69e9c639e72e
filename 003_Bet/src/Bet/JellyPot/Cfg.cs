/*
 * Enumerates the configuration areas the code can refer to: site, page map, runtime and add-ins.
 */
namespace Bet.JellyPot
{
    public enum Cfg { Site, PageMap, Runtime, AddIns }
}
