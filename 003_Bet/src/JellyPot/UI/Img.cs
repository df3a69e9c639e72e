/*
 * Renders an image or media element from a literal src or from a CMS field. A literal src goes
 * through SetSimpleContent. Otherwise the Field name is resolved with ControlUtils.GetField. Img
 * and ImgColItem fields load image info for a named Size. SimpleImg fields load image info and may
 * become SWF, FLV or MP3 markup, a linked image or a plain img. When srcMode is FullLink, URLs are
 * made absolute, including the server part. The control hides itself when no image info remains
 * after the path check.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using Bet.AppBase;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI
{
    public class Img : BaseItem, IContainerable
    {
        protected String _field;
        protected String _size;
        protected String _alt;
        protected String _altField;
        protected Boolean _clickable;


        public String src
        {
            get;
            set;
        }

        public String width
        {
            get
            {
                return getAtt("width");
            }
            set
            {
                setAtt("width", value);
            }
        }

        public String height
        {
            get
            {
                return getAtt("height");
            }
            set
            {
                setAtt("height", value);
            }
        }

        public bool preservePath
        {
            get;
            set;
        }



        /// <summary>
        /// In FullLink mode an absolute path gets the application path unless preservePath is set,
        /// and a relative path is resolved against the current request URL. The server part of the
        /// original request is then copied in, so src carries scheme and host. Otherwise only a
        /// root-relative src gets the application path prefixed.
        /// </summary>
        protected void SetSimpleContent()
        {
            _tag = "img";
            _selfClosing = true;

            if (src != null)
            {
                if (this.srcMode == LinkControlMode.FullLink)
                {
                    Url url = new Url(src);
                    if (url.isAbsolutePath)
                    {
                        if (!preservePath)
                            url.appPath = Glob.AppPath;
                    }
                    else
                        url = url.Absolutize(Glob.CurrentRequest.url);
                    url.CopyServerPart(Glob.CurrentRequest.originalUrl);
                    setAtt("src", url.fullServerName + url.fullUrl);
                }
                else
                {
                    if (Strings.StartsWith_ext(src, "/") && !preservePath)
                        src = Glob.AppPath + src;
                    setAtt("src", src);
                }
            }
            setAtt("alt", Alt);
        }

        /// <summary>
        /// Plna cesta, nazev, nebo nazev s lomitky adresare
        /// </summary>

        public String Field
        {
            get
            {
                return Conv.ToStringN(_field);
            }
            set
            {
                _field = value;
            }
        }

        public String Size
        {
            get
            {
                return Conv.ToStringN(_size);
            }
            set
            {
                _size = value;
            }
        }

        public String Alt
        {
            get
            {
                return Conv.ToStringN(_alt);
            }
            set
            {
                _alt = value;
            }
        }

        public String AltField
        {
            get
            {
                return Conv.ToStringN(_altField);
            }
            set
            {
                _altField = value;
            }
        }


        public Boolean Clickable
        {
            get
            {
                return _clickable;
            }
            set
            {
                _clickable = value;
            }
        }

        public LinkControlMode srcMode
        {
            get;
            set;
        }



        /// <summary>
        /// The conflict between src and field is checked only in DebugWeb. In other modes src
        /// simply wins in SetContent.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            //kontrola

            if ((Glob.runMode == RunMode.DebugWeb))
            {
                if (src != null && Field != "")
                    throw new CmsException("Control Img nemůže mít současně určeny atributy *field* a *src*.");

            }

        }

        /// <summary>
        /// Alt text is taken in this order: the Alt attribute, then the AltField field's value in
        /// the control's language, then the image's own alt when its type has useAlt set. f.Type is
        /// cast to IImgType at that last step.
        /// </summary>
        protected String GetAltText(IField f, ImgInfo iInfo)
        {
            String alt = Alt;
            if (alt == "" && AltField != "")
            {
                IField f2 = ControlUtils.GetField(this, AltField);
                alt = f2.Value(LangControlUtils.GetLang(this));
            }
            if (alt == "" && ((JellyPot.CmsFieldTypes.IImgType)f.Type).useAlt)
                alt = iInfo.alt;
            return alt;
        }


        protected override void SetContent()
        {
            // A literal src takes precedence over Field.
            if (src != null)
            {
                SetSimpleContent();
                return;
            }

            IField field = ControlUtils.GetField(this, Field);

            if (field.Type.typeName == CmsFieldTypeName.Img || field.Type.typeName == CmsFieldTypeName.ImgColItem)
            {
                // Image fields need Size to name one of the type's sizeNames, compared without
                // regard to case. For example, Size "Thumb" matches a defined "thumb".
                if (Size == null || Size.Trim() == "")
                {
                    throw new CmsArgumentException(
                        "Control Img musí mít pro pole typu Img určen atribut Size (control Img in {0})",
                        ControlUtils.AspContainer(this));
                }

                JellyPot.CmsFieldTypes.ImgType type = (JellyPot.CmsFieldTypes.ImgType)(field.Type);

                if (!Strings.ArrContains(type.sizeNames, Size, Case.Insenzitive))
                {
                    throw new CmsArgumentException("Size *{0}* neni definovano (control Img in {1})", Size, ControlUtils.AspContainer(this));
                }

                Language lang = LangControlUtils.GetLang(this);
                ImgInfo iInfo = ImgInfo.Get(lang, field, Size);


                // A path-type mismatch throws in DebugWeb. In other modes it returns false, and
                // the image is then hidden below.
                Boolean sp = CheckPathType(type.IsOnSecurePath(Size), iInfo);


                if (!sp)
                    iInfo = null;

                if (iInfo != null)
                {

                    String fullName = iInfo.fullName;

                    // Images on a true secure path are served through a download link in place of
                    // their direct file name.
                    if (iInfo.isOnTrueSecurePath)
                    {
                        fullName = iInfo.GetImgDownloadLink(false);
                    }



                    _tag = "img";
                    _selfClosing = true;

                    setAttEvenEmpty("alt", GetAltText(field, iInfo));
                    setAtt("width", iInfo.width.ToString());
                    setAtt("height", iInfo.height.ToString());

                    if (this.srcMode == LinkControlMode.FullLink)
                    {
                        Url url = new Url(fullName);
                        if (url.isAbsolutePath)
                        {
                            if (!preservePath)
                                url.appPath = Glob.AppPath;
                        }
                        else
                            url = url.Absolutize(Glob.CurrentRequest.url);
                        url.CopyServerPart(Glob.CurrentRequest.originalUrl);
                        fullName = url.fullServerName + url.fullUrl;

                    }

                    setAtt("src", fullName);

                    return;
                }
                else
                {
                    // Hiding the control means no markup at all is written for the missing image.
                    this.Visible = false;

                    return;
                }
            }
            else
                if (field.Type.typeName == CmsFieldTypeName.SimpleImg)
                {
                    Language lang = LangControlUtils.GetLang(this);
                    ImgInfo iInfo = ImgInfo.GetForSimpleImg(lang, field);

                    Boolean sp = CheckPathType(((Bet.JellyPot.CmsFieldTypes.SimpleImgType)(field.Type)).isOnSecurePath, iInfo);
                    if (!sp)
                        iInfo = null;


                    if (iInfo == null)
                    {
                        this.Visible = false;
                        return;
                    }

                    String fullName = iInfo.fullName;

                    if (iInfo.isOnTrueSecurePath)
                    {
                        fullName = iInfo.GetSimpleImgDownloadLink(false);
                    }
                    if (this.srcMode == LinkControlMode.FullLink)
                    {
                        Url url = new Url(fullName);
                        if (url.isAbsolutePath)
                        {
                            if (!preservePath)
                                url.appPath = Glob.AppPath;
                        }
                        else
                            url = url.Absolutize(Glob.CurrentRequest.url);
                        url.CopyServerPart(Glob.CurrentRequest.originalUrl);
                        fullName = url.fullServerName + url.fullUrl;

                    }

                    // SWF, FLV and MP3 files are written as ready-made markup with an empty tag.
                    // FLV and MP3 throw when the helper returns an empty string, meaning no player
                    // is defined.
                    if (ImgUtils.IsSWF(iInfo))
                    {
                        _tag = "";
                        _text = ImgUtils.SWFTag(fullName, iInfo.width, iInfo.height, iInfo.linkUrl);
                        return;
                    }



                    if (ImgUtils.IsFLV(iInfo))
                    {
                        _tag = "";
                        string txt = ImgUtils.FLVTag(fullName);
                        if (txt == "") throw new CmsException("Není definován přehravač videa (control Img na strance {0})", ControlUtils.AspContainer(this));
                        _text = txt;

                        return;
                    }

                    if (ImgUtils.IsMP3(iInfo))
                    {
                        _tag = "";
                        string txt = ImgUtils.MP3Tag(fullName);
                        if (txt == "") throw new CmsException("Není definován přehravač zvuku (control Img na strance {0})", ControlUtils.AspContainer(this));
                        _text = txt;
                        return;
                    }


                    // A link needs Clickable on the control, a non-empty linkUrl and isClickable
                    // on the field type.
                    Boolean clickable = false;
                    if (_clickable && iInfo.linkUrl != "")
                    {
                        JellyPot.CmsFieldTypes.SimpleImgType ty = (JellyPot.CmsFieldTypes.SimpleImgType)(field.Type);
                        clickable = ty.isClickable;
                    }

                    if (clickable)
                    {
                        // The anchor becomes the tag and the inner img is written as text. Values
                        // are escaped with ToHtmlAttribute, and for SVG the width and height are
                        // left out.
                        _tag = "a";
                        setAtt("href", iInfo.linkUrl);
                        string alt = GetAltText(field, iInfo);

                        if (!iInfo.isSVG)
                        {
                            _text = String.Format(
                                 "<img src=\"{0}\" width=\"{1}\" height=\"{2}\" alt=\"{3}\" />",
                                 HtmlUtils.ToHtmlAttribute(fullName),
                                 iInfo.width,
                                 iInfo.height,
                                 HtmlUtils.ToHtmlAttribute(alt));
                        }
                        else
                        {
                            _text = String.Format(
                                 "<img src=\"{0}\" alt=\"{1}\" />",
                                 HtmlUtils.ToHtmlAttribute(fullName),
                                 HtmlUtils.ToHtmlAttribute(alt));
                        }


                        return;
                    }

                    _tag = "img";
                    _selfClosing = true;
                    setAttEvenEmpty("alt", GetAltText(field, iInfo));
                    // SVG images get no width or height attributes here either.
                    if (!iInfo.isSVG)
                    {
                        setAtt("width", iInfo.width.ToString());
                        setAtt("height", iInfo.height.ToString());
                    }
                    setAtt("src", fullName);
                    return;
                }
                else
                    throw new CmsArgumentException("Odkazovane pole musi typu Img");
        }


        /// <summary>
        /// Returns true when there is no image info or its secure-path flag equals the expected
        /// one. For example, if the type expects a secure path but the image is stored on a normal
        /// one, this throws in DebugWeb and otherwise returns false.
        /// </summary>
        protected Boolean CheckPathType(Boolean isOnSecurePath, ImgInfo iInfo)
        {
            Boolean ret = ((iInfo == null) || (iInfo.isOnSecurePath == isOnSecurePath));

            if (!ret && (Glob.runMode == RunMode.DebugWeb))
            {
                throw (
                    new CmsArgumentException("Připojený obrázek používá \r\njiný typ cesty, než je určeno. Pro další informace spusťte kontroluje obrázků\r\nv admin rozhraní. V release verzi tato chyba není vyvolávána.")
                    );
            }
            return ret;

        }

    }
}
