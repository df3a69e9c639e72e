/*
 * Sub-field that returns the file's alt text for a language, or an empty string when there is no
 * file record; FormatedValue passes that text through FormatUtils.FormatText as plain text.
 */
namespace Bet.JellyPot.CmsFieldTypes.FileInternal
{
    internal class FileAlt : AFileField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            FileInfo info = GetFileInfo(lang);
            if (info == null)
            { return ""; }
            return info.alt;
        }

        public override string FormatedValue(Language lang, string formatName)
        {
            return FormatUtils.FormatText(Value(lang), TextInterpretation.Plain, formatName);
        }
        #endregion IField Members

        internal FileAlt(FileInternalFieldType fType) : base(fType) { }
    }
}
