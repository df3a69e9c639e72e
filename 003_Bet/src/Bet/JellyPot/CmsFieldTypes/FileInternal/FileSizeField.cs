/*
 * Returns the fileSize of the language's file record converted with ToString, or an empty string
 * when GetFileInfo finds no record.
 */
namespace Bet.JellyPot.CmsFieldTypes.FileInternal
{
    internal class FileSizeField : AFileField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            FileInfo info = GetFileInfo(lang);
            if (info == null)
            { return ""; }
            return info.fileSize.ToString();
        }
        #endregion IField Members

        internal FileSizeField(FileInternalFieldType fType) : base(fType) { }
    }
}
