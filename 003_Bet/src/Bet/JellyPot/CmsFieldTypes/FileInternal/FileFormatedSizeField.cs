/*
 * Sub-field that returns the file size as the ready-made text held in the file record, or an empty
 * string when the language has no file.
 */
namespace Bet.JellyPot.CmsFieldTypes.FileInternal
{
    internal class FileFormatedSizeField : AFileField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            FileInfo info = GetFileInfo(lang);
            if (info == null)
            { return ""; }
            return info.fileSizeAsText;
        }

        #endregion IField Members

        internal FileFormatedSizeField(FileInternalFieldType fType) : base(fType) { }
    }
}
