/*
 * Sub-field that returns the original name kept on the core image record, or an empty string when
 * the wrapped id finds no record.
 */
namespace Bet.JellyPot.CmsFieldTypes.ImgInternal
{
    internal class ImgOriginalNameField : AImgField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            ImgInfo info = GetCoreImgInfo(lang);
            if (info == null)
            { return ""; }
            return info.originalName.ToString();
        }
        #endregion IField Members

        internal ImgOriginalNameField(ImgInternalFieldType fType) : base(fType) { }
    }
}
