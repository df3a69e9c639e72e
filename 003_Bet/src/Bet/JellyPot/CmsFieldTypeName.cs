/*
 * Lists the kinds of field a CMS type can declare; CompoundField marks the generated inner types
 * that hold the file and image sub-fields.
 */
namespace Bet.JellyPot
{
    public enum CmsFieldTypeName
    {
        Empty, Id, IdString, Const, SimpleText, Text, TinyText, SimpleTable,
        Int, Decimal, Bool,
        Date, DateTime,
        Sorter,
        Img, ImgColItem, SimpleImg, File, FileColItem,
        Collection, Reference,
        RefCollection, ImgCollection, FileCollection,
        UserGroups,
        CompoundField, CustomField,
        /// <summary>
        /// None is an alias of Empty, so the two compare equal and cannot be separate cases in one
        /// switch.
        /// </summary>
        None = Empty
    }
}
