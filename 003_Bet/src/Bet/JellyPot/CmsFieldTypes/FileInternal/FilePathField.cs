/*
 * Returns the link that GetFileLink builds from the language's file record, or an empty string
 * when GetFileInfo finds no record.
 */
namespace Bet.JellyPot.CmsFieldTypes.FileInternal
{
    internal class FilePathField : AFileField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            FileInfo info = GetFileInfo(lang);
            if (info == null)
            { return ""; }
            return info.GetFileLink(false);
        }

        #endregion IField Members

        internal FilePathField(FileInternalFieldType fType) : base(fType) { }
    }
}
