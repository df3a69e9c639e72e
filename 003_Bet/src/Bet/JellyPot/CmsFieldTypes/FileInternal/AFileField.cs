/*
 * Base for the read-only sub-fields of a file variable, such as its id, name, path, size, alt text
 * or date. Each instance holds the FileInternalFieldType it was built for, and that type carries
 * the wrapped file field. Subclasses find the file record by passing that field and a language to
 * FileInfo.Get. The static Get factory maps a sub-field name to its subclass, so it has to know
 * every name that FileInternalFieldType.GetCompoundedVariable declares.
 */
namespace Bet.JellyPot.CmsFieldTypes.FileInternal
{
    using System;

    using GalviRen;

    internal abstract class AFileField : IField
    {
        /// <summary>
        /// Set once by the constructor; Type, GetLangs and GetFileInfo all read through it.
        /// </summary>
        protected FileInternalFieldType _type;

        #region IField Members

        public abstract string Value(Language lang);

        public CmsFieldType Type { get { return this._type; } }

        public Language[] GetLangs()
        {
            // Languages come from the wrapped file field, not from this sub-field.
            return this._type.value.GetLangs();
        }

        #endregion IField Members

        protected FileInfo GetFileInfo(Language lang)
        {
            // Subclasses check the result for null and then return an empty string.
            FileInfo info = FileInfo.Get(lang, this._type.value);
            return info;
        }

        internal static AFileField Get(string name, FileInternalFieldType fType)
        {
            // Matching ignores case, so "FILEID" and "fileID" both yield a FileIDField.
            if (Strings.Compare(name, "fileID", Case.Insenzitive))
            { return new FileIDField(fType); }
            if (Strings.Compare(name, "originalName", Case.Insenzitive))
            { return new FileOriginalNameField(fType); }
            if (Strings.Compare(name, "nameOnServer", Case.Insenzitive))
            { return new FileNameOnServerField(fType); }
            if (Strings.Compare(name, "ext", Case.Insenzitive))
            { return new FileExtensionField(fType); }
            if (Strings.Compare(name, "path", Case.Insenzitive))
            { return new FilePathField(fType); }
            if (Strings.Compare(name, "fullServerPath", Case.Insenzitive))
            { return new FullServerPathField(fType); }
            if (Strings.Compare(name, "size", Case.Insenzitive))
            { return new FileFormatedSizeField(fType); }
            if (Strings.Compare(name, "sizeInBytes", Case.Insenzitive))
            { return new FileSizeField(fType); }
            if (Strings.Compare(name, "alt", Case.Insenzitive))
            { return new FileAlt(fType); }
            if (Strings.Compare(name, "altOrName", Case.Insenzitive))
            { return new FileAltOrName(fType); }
            if (Strings.Compare(name, "date", Case.Insenzitive))
            { return new FileDateField(fType); }

            // A name outside this list throws CmsVariableNameException carrying the requested
            // name.
            throw new CmsVariableNameException("Typ File neobsahuje pole {0}.", name);
        }

        protected AFileField(FileInternalFieldType fType)
        {
            this._type = fType;
        }

        public virtual object RealValue(Language lang)
        {
            return "";
        }

        public virtual string FormatedValue(Language lang, string formatName)
        {
            return Value(lang);
        }

        public virtual string FormatedAdminValue(Language lang, string formatName)
        {
            return Value(lang);
        }

        public int CompareWith(Language lang, IField f)
        {
            return 0;
        }
    }
}
