/*
 * Sub-field that returns the file record's altOrName text for a language, or an empty string when
 * there is no record; FormatedValue treats the text as plain and applies the named format.
 */
namespace Bet.JellyPot.CmsFieldTypes.FileInternal
{
    internal class FileAltOrName : AFileField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            FileInfo info = GetFileInfo(lang);
            if (info == null)
            { return ""; }
            return info.altOrName;
        }

        public override string FormatedValue(Language lang, string formatName)
        {
            return FormatUtils.FormatText(Value(lang), TextInterpretation.Plain, formatName);
        }
        #endregion IField Members

        internal FileAltOrName(FileInternalFieldType fType) : base(fType) { }
    }
}
