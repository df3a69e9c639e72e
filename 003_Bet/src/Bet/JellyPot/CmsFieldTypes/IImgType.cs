/*
 * Describes an image field type to the image sub-fields: its name, alt use, language dependence
 * and named sizes.
 */
namespace Bet.JellyPot.CmsFieldTypes
{
    internal interface IImgType
    {
        string fieldName { get; }
        bool useAlt { get; }
        LangDepend langDepend { get; }
        string[] sizeNames { get; }

        bool IsSizeExists(string sizeName);

        bool IsOnSecurePath(string sizeName);
    }
}
