/*
 * Gets the file record for the requested language from GetFileInfo and returns its nameOnServer,
 * or an empty string when there is no record.
 */
namespace Bet.JellyPot.CmsFieldTypes.FileInternal
{
    internal class FileNameOnServerField : AFileField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            FileInfo info = GetFileInfo(lang);
            if (info == null)
            { return ""; }
            return info.nameOnServer;
        }
        #endregion IField Members

        internal FileNameOnServerField(FileInternalFieldType fType) : base(fType) { }
    }
}
