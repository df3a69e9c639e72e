/*
 * Sub-field that returns an absolute image address for a size: it chooses the same path as
 * ImgPathField and prefixes the current request's full server name.
 */
namespace Bet.JellyPot.CmsFieldTypes.ImgInternal
{
    internal class ImgFullPathField : AImgField
    {
        protected string _sizeName;

        #region IField Members

        public override string Value(Language lang)
        {
            ImgInfo info = GetImgInfo(lang, this._sizeName);
            if (info == null)
            { return ""; }
            string returned = "";
            // Images on a secure path are served through a download link, the simple-image link
            // when no size was named; other images use the stored full name.
            if (info.isOnTrueSecurePath)
            {
                returned = this._sizeName == "" ? info.GetSimpleImgDownloadLink(false)
                    : info.GetImgDownloadLink(false);
            }
            else
            {
                returned = info.fullName.ToString();
            }
            return Glob.CurrentRequest.url.fullServerName + returned;
        }
        #endregion IField Members

        internal ImgFullPathField(ImgInternalFieldType fType, string sizeName)
            : base(fType)
        {
            this._sizeName = sizeName;
        }
    }
}
