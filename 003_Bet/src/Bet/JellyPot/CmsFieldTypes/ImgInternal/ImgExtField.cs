/*
 * Sub-field that returns the extension from the core image record found by the wrapped id, or an
 * empty string when no record is found.
 */
namespace Bet.JellyPot.CmsFieldTypes.ImgInternal
{
    internal class ImgExtField : AImgField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            ImgInfo info = GetCoreImgInfo(lang);
            if (info == null)
            { return ""; }
            return info.ext.ToString();
        }
        #endregion IField Members

        internal ImgExtField(ImgInternalFieldType fType) : base(fType) { }
    }
}
