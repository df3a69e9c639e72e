/*
 * Sub-field that returns the link URL stored on the core image record, or an empty string when the
 * wrapped id finds no record.
 */
namespace Bet.JellyPot.CmsFieldTypes.ImgInternal
{
    internal class ImgLinkUrlField : AImgField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            ImgInfo info = GetCoreImgInfo(lang);
            if (info == null)
            { return ""; }
            return info.linkUrl.ToString();
        }
        #endregion IField Members

        internal ImgLinkUrlField(ImgInternalFieldType fType) : base(fType) { }
    }
}
