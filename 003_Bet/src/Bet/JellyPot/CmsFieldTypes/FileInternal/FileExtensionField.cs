/*
 * Sub-field that returns the extension stored in the file record for a language, or an empty
 * string when there is no record.
 */
namespace Bet.JellyPot.CmsFieldTypes.FileInternal
{
    internal class FileExtensionField : AFileField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            FileInfo info = GetFileInfo(lang);
            if (info == null)
            { return ""; }
            return info.ext;
        }

        #endregion IField Members

        internal FileExtensionField(FileInternalFieldType fType) : base(fType) { }
    }
}
