/*
 * Sub-field that returns the image's stored alt text. It returns an empty string when there is no
 * image record or when the image type has useAlt off; FormatedValue treats the result as plain
 * text.
 */
namespace Bet.JellyPot.CmsFieldTypes.ImgInternal
{
    internal class ImgAltField : AImgField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            ImgInfo info = GetCoreImgInfo(lang);
            if (info == null)
            { return ""; }
            if (!this._type.imgType.useAlt)
            { return ""; }
            return info.alt.ToString();
        }

        public override string FormatedValue(Language lang, string formatName)
        {
            return FormatUtils.FormatText(Value(lang), TextInterpretation.Plain, formatName);
        }
        #endregion IField Members

        internal ImgAltField(ImgInternalFieldType fType) : base(fType) { }
    }
}
