/*
 * Describes one sub-field of an image variable and builds the inner variable that holds them.
 * GetCompoundedVariable creates twelve general sub-fields, plus seven more for each size name of
 * the image type. All of them share one IImgType and one wrapped field, sit in a CmsVarType, and
 * are placed under a path derived from the main variable. Reading a sub-field goes through
 * GetField to AImgField.Get, which splits any size prefix off the name. Values pass through Format
 * and RealValue unchanged, and the type is not sortable.
 */
namespace Bet.JellyPot.CmsFieldTypes.ImgInternal
{
    using System.Collections.Generic;

    using Bet.JellyPot.CmsFieldTypes.FileInternal;

    internal class ImgInternalFieldType : CmsFieldType, ICompoudedFieldType
    {
        protected IImgType _type;
        protected IField _f;

        /// <summary>
        /// The wrapped image field whose value is the image id that every sub-field uses.
        /// </summary>
        internal IField value { get { return this._f; } }
        internal IImgType imgType { get { return this._type; } }

        #region CmsFieldType Members

        public override CmsFieldTypeName typeName { get { return CmsFieldTypeName.CompoundField; } }

        public override bool isSortable { get { return false; } }

        /// <summary>
        /// Language dependence follows the image type.
        /// </summary>
        public override LangDepend langDepend { get { return this._type.langDepend; } }

        #endregion CmsFieldType Members

        internal ImgInternalFieldType(string fieldName, IImgType fType, IField f)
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
            return AImgField.Get(name, this);
        }

        public override int CompareWith(string valueA, string valueB)
        {
            return 0;
        }

        internal static Variable GetCompoundedVariable(Variable mainVar, IImgType iType, IField iValue)
        {
            var fs = new List<ImgInternalFieldType>();
            fs.Add(new ImgInternalFieldType("imgID", iType, iValue));
            fs.Add(new ImgInternalFieldType("originalName", iType, iValue));
            fs.Add(new ImgInternalFieldType("nameOnServer", iType, iValue));
            fs.Add(new ImgInternalFieldType("path", iType, iValue));
            fs.Add(new ImgInternalFieldType("fullPath", iType, iValue));
            fs.Add(new ImgInternalFieldType("ext", iType, iValue));
            fs.Add(new ImgInternalFieldType("size", iType, iValue));
            fs.Add(new ImgInternalFieldType("sizeInBytes", iType, iValue));
            fs.Add(new ImgInternalFieldType("alt", iType, iValue));
            fs.Add(new ImgInternalFieldType("linkUrl", iType, iValue));
            fs.Add(new ImgInternalFieldType("width", iType, iValue));
            fs.Add(new ImgInternalFieldType("height", iType, iValue));
            // Example: size names "thumb" and "big" add 14 fields such as thumb-width and
            // big-path, 26 in all. The per-size names leave out imgID, originalName, ext, alt and
            // linkUrl, which read the core record.
            foreach (string sizeName in iType.sizeNames)
            {
                fs.Add(new ImgInternalFieldType(sizeName + "-width", iType, iValue));
                fs.Add(new ImgInternalFieldType(sizeName + "-height", iType, iValue));
                fs.Add(new ImgInternalFieldType(sizeName + "-nameOnServer", iType, iValue));
                fs.Add(new ImgInternalFieldType(sizeName + "-path", iType, iValue));
                fs.Add(new ImgInternalFieldType(sizeName + "-fullPath", iType, iValue));
                fs.Add(new ImgInternalFieldType(sizeName + "-size", iType, iValue));
                fs.Add(new ImgInternalFieldType(sizeName + "-sizeInBytes", iType, iValue));
            }

            var imt = new CmsVarType("innerImgType", true, fs.ToArray());
            // Example: main variable "product" with image field "photo" gives the path
            // product.photo.jellyInnerVar.
            var jvPath = VarPath.ParseVariableName(mainVar.name + "." + iType.fieldName + ".jellyInnerVar");
            Variable jv = new Variable(imt, jvPath);
            return jv;
        }
    }
}
