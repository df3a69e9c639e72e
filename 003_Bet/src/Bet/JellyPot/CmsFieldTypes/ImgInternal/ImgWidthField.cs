/*
 * Sub-field that returns the width of the image in the named size, or of the simple image when the
 * size name is empty; it returns an empty string when there is no record.
 */
namespace Bet.JellyPot.CmsFieldTypes.ImgInternal
{
    internal class ImgWidthField : AImgField
    {
        protected string _sizeName;

        #region IField Members

        public override string Value(Language lang)
        {
            ImgInfo info = GetImgInfo(lang, this._sizeName);
            if (info == null)
            { return ""; }
            return info.width.ToString();
        }
        #endregion IField Members

        internal ImgWidthField(ImgInternalFieldType fType, string sizeName)
            : base(fType)
        {
            this._sizeName = sizeName;
        }
    }
}
