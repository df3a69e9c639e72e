/*
 * Sub-field that returns the relative address of the image in the named size, or an empty string
 * when no record is found; ImgFullPathField makes the same choice and adds the server name.
 */
namespace Bet.JellyPot.CmsFieldTypes.ImgInternal
{
    internal class ImgPathField : AImgField
    {
        protected string _sizeName;

        #region IField Members

        public override string Value(Language lang)
        {
            ImgInfo info = GetImgInfo(lang, this._sizeName);
            if (info == null)
            { return ""; }
            string returned;
            // Secure-path images are reached through a download link, the simple-image one when
            // the size name is empty.
            if (info.isOnTrueSecurePath)
            {
                returned = this._sizeName == "" ? info.GetSimpleImgDownloadLink(false)
                    : info.GetImgDownloadLink(false);
            }
            else
            {
                returned = info.fullName.ToString();
            }
            return returned;
        }
        #endregion IField Members

        internal ImgPathField(ImgInternalFieldType fType, string sizeName)
            : base(fType)
        {
            this._sizeName = sizeName;
        }
    }
}
