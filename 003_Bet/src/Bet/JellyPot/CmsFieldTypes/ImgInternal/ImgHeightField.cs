/*
 * Sub-field that returns the height of the image in the named size, or of the simple image when
 * the size name is empty; it returns an empty string when there is no record.
 */
namespace Bet.JellyPot.CmsFieldTypes.ImgInternal
{
    internal class ImgHeightField : AImgField
    {
        protected string _sizeName;

        #region IField Members

        public override string Value(Language lang)
        {
            ImgInfo info = GetImgInfo(lang, this._sizeName);
            if (info == null)
            { return ""; }
            return info.height.ToString();
        }
        #endregion IField Members

        internal ImgHeightField(ImgInternalFieldType fType, string sizeName)
            : base(fType)
        {
            this._sizeName = sizeName;
        }
    }
}
