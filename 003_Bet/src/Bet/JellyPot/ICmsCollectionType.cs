/*
 * Describes a collection field type: its item type, default order and how that order is chosen,
 * item format, root status, category field, filtering, title and description, language dependence
 * and export permission.
 */
namespace Bet.JellyPot
{
    using GalviRen;

    public interface ICmsCollectionType
    {
        CmsVarType itemType { get; }
        Order defaultOrder { get; }
        DefaultOrderType defaultOrderType { get; }
        string itemFormat { get; }
        bool isRootCollection { get; }
        string categoryField { get; }
        bool withFilter { get; }
        string Title { get; }
        string Desc { get; }
        LangDepend langDepend { get; }
        bool IsExportAllowed { get; }
    }
}
