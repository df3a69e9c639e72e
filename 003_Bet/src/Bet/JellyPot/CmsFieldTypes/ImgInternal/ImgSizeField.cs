/*
 * Sub-field that returns the file size as ready-made text for the image in the named size, or for
 * the simple image when no size was named; it returns an empty string when there is no record.
 */
namespace Bet.JellyPot.CmsFieldTypes.ImgInternal
{
    internal class ImgSizeField : AImgField
    {
        protected string _sizeName;

        #region IField Members

        public override string Value(Language lang)
        {
            ImgInfo info = GetImgInfo(lang, this._sizeName);
            if (info == null)
            { return ""; }
            return info.fileSizeAsText.ToString();
        }
        #endregion IField Members

        internal ImgSizeField(ImgInternalFieldType fType, string sizeName)
            : base(fType)
        {
            this._sizeName = sizeName;
        }
    }
}
