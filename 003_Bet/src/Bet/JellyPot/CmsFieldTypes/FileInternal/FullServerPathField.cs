/*
 * Returns the fullName held in the file record that GetFileInfo finds for a language, or an empty
 * string when no record exists.
 */
namespace Bet.JellyPot.CmsFieldTypes.FileInternal
{
    internal class FullServerPathField : AFileField
    {
        #region IField Members

        public override string Value(Language lang)
        {
            FileInfo info = GetFileInfo(lang);
            if (info == null)
            { return ""; }
            return info.fullName;
        }
        #endregion IField Members

        internal FullServerPathField(FileInternalFieldType fType) : base(fType) { }
    }
}
