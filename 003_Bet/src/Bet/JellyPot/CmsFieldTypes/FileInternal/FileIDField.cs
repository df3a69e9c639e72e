/*
 * Sub-field that returns the file's numeric id encoded with VarIdUtils.CodeInt, or an empty string
 * when the language has no file record.
 */
namespace Bet.JellyPot.CmsFieldTypes.FileInternal
{
    internal class FileIDField : AFileField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            FileInfo info = GetFileInfo(lang);
            if (info == null)
            { return ""; }
            return VarIdUtils.CodeInt(info.fileID);
        }

        #endregion IField Members

        internal FileIDField(FileInternalFieldType fType) : base(fType) { }
    }
}
