/*
 * Base for the read-only sub-fields of an image variable. Each instance keeps the
 * ImgInternalFieldType that created it, and that type's wrapped field holds the image id.
 * Sub-fields about the stored image as a whole load it with GetCoreImgInfo. Sub-fields tied to one
 * size use GetImgInfo, where an empty size name selects the simple image. The factory Get splits
 * the requested name into an optional size prefix and a sub-field name, then picks the subclass.
 */
namespace Bet.JellyPot.CmsFieldTypes.ImgInternal
{
    using GalviRen;

    internal abstract class AImgField : IField
    {
        protected ImgInternalFieldType _type;

        #region IField Members

        public abstract string Value(Language lang);

        public Language[] GetLangs()
        {
            return this._type.value.GetLangs();
        }

        public virtual object RealValue(Language lang)
        {
            return "";
        }

        public virtual string FormatedValue(Language lang, string formatName)
        {
            return Value(lang);
        }

        public string FormatedAdminValue(Language lang, string formatName)
        {
            return Value(lang);
        }

        public CmsFieldType Type { get { return this._type; } }

        public int CompareWith(Language lang, IField f)
        {
            return 0;
        }

        #endregion IField Members

        protected ImgInfo GetCoreImgInfo(Language lang)
        {
            // The wrapped field's string value is the image id; Conv.ToInt converts it before
            // ImgInfo.GetCore looks the image up.
            int imgID = Conv.ToInt(this._type.value.Value(lang));
            ImgInfo info = ImgInfo.GetCore(imgID);
            return info;
        }

        protected ImgInfo GetImgInfo(Language lang, string sizeName)
        {
            // An empty size name means the requested name had no size prefix, and such sub-fields
            // describe the simple image.
            ImgInfo info = sizeName == "" ? ImgInfo.GetForSimpleImg(lang, this._type.value) :
                ImgInfo.Get(lang, this._type.value, sizeName);
            return info;
        }

        internal static AImgField Get(string name, ImgInternalFieldType fType)
        {
            // Example: "thumb-width" gives sizeName "thumb" and fName "width"; a name with no dash
            // keeps the whole name as fName and leaves sizeName empty.
            var ns = name.Split('-');
            string fName = name, sizeName = "";
            if (ns.Length > 1)
            {
                fName = ns[1];
                sizeName = ns[0];
            }

            // Only nameOnServer, path, fullPath, size, sizeInBytes, width and height receive the
            // size name; the other sub-fields ignore any prefix.
            if (Strings.Compare(fName, "imgID", Case.Insenzitive))
            { return new ImgIdField(fType); }
            if (Strings.Compare(fName, "originalName", Case.Insenzitive))
            { return new ImgOriginalNameField(fType); }
            if (Strings.Compare(fName, "nameOnServer", Case.Insenzitive))
            { return new ImgNameOnServerField(fType, sizeName); }
            if (Strings.Compare(fName, "path", Case.Insenzitive))
            { return new ImgPathField(fType, sizeName); }
            if (Strings.Compare(fName, "fullPath", Case.Insenzitive))
            { return new ImgFullPathField(fType, sizeName); }
            if (Strings.Compare(fName, "ext", Case.Insenzitive))
            { return new ImgExtField(fType); }
            if (Strings.Compare(fName, "size", Case.Insenzitive))
            { return new ImgSizeField(fType, sizeName); }
            if (Strings.Compare(fName, "sizeInBytes", Case.Insenzitive))
            { return new ImgSizeInBytesField(fType, sizeName); }
            if (Strings.Compare(fName, "alt", Case.Insenzitive))
            { return new ImgAltField(fType); }
            if (Strings.Compare(fName, "linkUrl", Case.Insenzitive))
            { return new ImgLinkUrlField(fType); }
            if (Strings.Compare(fName, "width", Case.Insenzitive))
            { return new ImgWidthField(fType, sizeName); }
            if (Strings.Compare(fName, "height", Case.Insenzitive))
            { return new ImgHeightField(fType, sizeName); }

            // The exception reports the full requested name, prefix included.
            throw new CmsVariableNameException("Typ Img neobsahuje pole {0}.", name);
        }

        protected AImgField(ImgInternalFieldType fType)
        {
            this._type = fType;
        }
    }
}
