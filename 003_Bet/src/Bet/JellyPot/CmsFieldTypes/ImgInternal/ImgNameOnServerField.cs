/*
 * Sub-field that returns the server-side file name of the image in the named size, or of the
 * simple image when no size was named; it returns an empty string when there is no record.
 */
namespace Bet.JellyPot.CmsFieldTypes.ImgInternal
{
    internal class ImgNameOnServerField : AImgField
    {
        protected string _sizeName;

        #region IField Members

        public override string Value(Language lang)
        {
            ImgInfo info = GetImgInfo(lang, this._sizeName);
            if (info == null)
            { return ""; }
            return info.nameOnServer.ToString();
        }
        #endregion IField Members

        internal ImgNameOnServerField(ImgInternalFieldType fType, string sizeName)
            : base(fType)
        {
            this._sizeName = sizeName;
        }
    }
}
