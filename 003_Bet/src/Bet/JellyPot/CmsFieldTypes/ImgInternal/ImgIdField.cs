/*
 * Sub-field that returns the core image record's id encoded with VarIdUtils.CodeInt, or an empty
 * string when the wrapped id finds no record.
 */
namespace Bet.JellyPot.CmsFieldTypes.ImgInternal
{
    internal class ImgIdField : AImgField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            ImgInfo info = GetCoreImgInfo(lang);
            if (info == null)
            { return ""; }
            return VarIdUtils.CodeInt(info.imgID);
        }
        #endregion IField Members

        internal ImgIdField(ImgInternalFieldType fType) : base(fType) { }
    }
}
