/*
 * Describes one sub-field of a file variable and builds the inner variable that holds all of them.
 * GetCompoundedVariable creates eleven instances that share one FileType and one wrapped field,
 * puts them in a CmsVarType and places it under a path derived from the main variable. When a
 * sub-field is read, GetField passes its name to AFileField.Get, which returns the object that
 * computes the value. Format and RealValue pass values through unchanged.
 */
namespace Bet.JellyPot.CmsFieldTypes.FileInternal
{
    internal class FileInternalFieldType : CmsFieldType, ICompoudedFieldType
    {
        protected FileType _type;
        protected IField _f;

        /// <summary>
        /// The wrapped file field that every sub-field reads; AFileField uses it to get languages
        /// and to look up the file.
        /// </summary>
        internal IField value { get { return this._f; } }
        internal FileType fileType { get { return this._type; } }

        #region CmsFieldType Members

        public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.CompoundField; } }

        public override bool isSortable { get { return false; } }

        /// <summary>
        /// Language dependence follows the underlying file type.
        /// </summary>
        public override LangDepend langDepend { get { return this._type.langDepend; } }

        #endregion CmsFieldType Members

        internal FileInternalFieldType(string fieldName, FileType fType, IField f)
        {
            this._fieldName = fieldName;
            this._type = fType;
            this._f = f;
        }

        public override string Format(Language lang, string value, string formatName)
        {
            return value;
        }

        public override object RealValue(string value)
        {
            return value;
        }

        public IField GetField(string name)
        {
            return AFileField.Get(name, this);
        }

        public override int CompareWith(string valueA, string valueB)
        {
            return 0;
        }

        internal static Variable GetCompoundedVariable(Variable mainVar, FileType iType, IField f)
        {
            // These names must stay in step with AFileField.Get, because reading a name that Get
            // does not know throws.
            var fType = new CmsVarType("innerFileType", true, new CmsFieldType[] {
                                       new FileInternalFieldType("fileID", iType, f),
                                       new FileInternalFieldType("nameOnServer", iType, f),
                                       new FileInternalFieldType("path", iType, f),
                                       new FileInternalFieldType("fullServerPath", iType, f),
                                       new FileInternalFieldType("originalName", iType, f),
                                       new FileInternalFieldType("ext", iType, f),
                                       new FileInternalFieldType("size", iType, f),
                                       new FileInternalFieldType("sizeInBytes", iType, f),
                                       new FileInternalFieldType("alt", iType, f),
                                       new FileInternalFieldType("altOrName", iType, f),
                                       new FileInternalFieldType("date", iType, f)
                                      });
            // Example: main variable "article" with file field "attachment" gives the path
            // article.attachment.jellyInnerVar.
            var fvPath = VarPath.ParseVariableName(mainVar.name + "." + iType.fieldName +
                ".jellyInnerVar");
            Variable jv = new Variable(fType, fvPath);
            return jv;
        }
    }
}
