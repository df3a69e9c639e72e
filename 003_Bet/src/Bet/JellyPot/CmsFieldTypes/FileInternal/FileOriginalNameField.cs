/*
 * Returns the originalName of the file record that GetFileInfo finds for a language, or an empty
 * string when no record exists.
 */
namespace Bet.JellyPot.CmsFieldTypes.FileInternal
{
    internal class FileOriginalNameField : AFileField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            FileInfo info = GetFileInfo(lang);
            if (info == null)
            { return ""; }
            return info.originalName;
        }

        #endregion IField Members

        internal FileOriginalNameField(FileInternalFieldType fType) : base(fType) { }
    }
}
