/*
 * Sub-field for the file's date. Value returns the date's default string form, while FormatedValue
 * renders it with FormatUtils.FormatDate for the language and format name, leaving out the time.
 */
namespace Bet.JellyPot.CmsFieldTypes.FileInternal
{
    internal class FileDateField : AFileField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            FileInfo info = GetFileInfo(lang);
            if (info == null)
            { return ""; }
            return info.fileDate.ToString();
        }

        public override string FormatedValue(Language lang, string formatName)
        {
            FileInfo info = GetFileInfo(lang);

            // FormatedValue reads the record itself rather than going through Value, so it needs
            // its own null check.
            if (info == null)
            { return ""; }
            return
                FormatUtils.FormatDate(lang, info.fileDate,
                formatName, FormatUtils.DateFormatOption.withoutTime);
        }
        #endregion IField Members

        internal FileDateField(FileInternalFieldType fType) : base(fType) { }
    }
}
