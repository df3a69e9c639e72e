/*
 * Serves an admin dialog for uploading, replacing or removing a single media file attached to a
 * field. OnLoad checks admin and editor rights, then field rights built from query values t and f.
 * If query value i names an existing image, it checks that image against the field rights. It then
 * fills the preview through PripojImg and hands typePath, fieldName, imgId, limits and messages to
 * the client script before that script is registered. The alt and link sections appear only when
 * the field rights allow them, and PripojImg picks its markup by file kind: SWF, FLV, MP3, SVG or
 * a scaled raster image.
 */
using System;
using System.Web;
using Bet.AppBase.UI;
using Bet.JellyPot;
using Bet.JellyPot.ImgResizing;
using GalviRen;

namespace Bet.JellyPot.Admin
{
    public partial class ImgSimpleLoad : System.Web.UI.Page
    {

        protected override void OnLoad(EventArgs e)
        {
            if (!Glob.IsAdminEnabled || !Glob.User.rights.isEditor) SecureUtils.DenyDialog();

            string typePath = PathUtils.PrelozNaZavorky(Conv.ToStringN(Page.Request.QueryString["t"]));
            string fieldName = Conv.ToStringN(Page.Request.QueryString["f"]);
            ImgFieldRights rights = new ImgFieldRights(typePath, fieldName);
            if (!rights.canEdit) SecureUtils.DenyDialog();
            
            int imgToEditID = Conv.ToInt(Page.Request.QueryString["i"]);
            // GetCore is only called for positive ids, so a missing or non-numeric i never reaches
            // the lookup.
            ImgInfo imgInfo = imgToEditID > 0 ? ImgInfo.GetCore(imgToEditID) : null;
            // An unknown or non-positive id becomes 0, so the client script receives 0 and the
            // page acts as if no image is attached.
            if (imgInfo == null) imgToEditID = 0;
            else
            {
                // Rights are checked again for the concrete image, not only for the field given in
                // the query string.
                bool rightsOk = rights.VerifyForImg(imgInfo);
                if (!rightsOk) SecureUtils.DenyDialog();
            }

            PripojImg(imgInfo);

            JsUtils.RegisterJsVariable("typePath", typePath);
            JsUtils.RegisterJsVariable("fieldName", fieldName);
            JsUtils.RegisterJsVariable("imgId", imgToEditID);

            RegisterJsLibs();

            divAlt.Visible = rights.canEditAlt;
            divLink.Visible = rights.isClickable;

            //jestliže obrázek nepodporuje odkaz neukládat ho
            if (!rights.isClickable) txLink.Value = "";
            
            // The delete control's tooltip is set here, but PripojImg hides the control when no
            // image exists.
            mDelete.title = TextUtils.GetAdminText("Imgs/Delete");
        }

        protected void PripojImg(ImgInfo imgInfo)
        {
            // Hidden by default because only the SWF branch fills the width and height inputs and
            // shows them again.
            divSize.Visible = false;

            if (imgInfo != null)
            {
                txAlt.Value = imgInfo.alt;
                txLink.Value = imgInfo.linkUrl;

                // When the flag says the stored name was sanitized, a localized note is appended
                // after the name.
                string nameInfo = imgInfo.isOriginalNameSanitized ? string.Format("<span class=\"note\">{0}</span>", TextUtils.GetAdminText("/Imgs/NameChanged")) : "";
                // Only the original name is HTML-encoded; width, height and the size text are
                // inserted as they are.
                lbInfo.Text = $@"
<strong>{HttpUtility.HtmlEncode(imgInfo.originalName)}{nameInfo}</strong><span>{imgInfo.width} x {imgInfo.height} px</span><span>{imgInfo.fileSizeAsText}</span>";

                string finalSrc = ImgGet.LinkSimpleImgForEditors(imgInfo.imgID);

                if (imgInfo.isSWF)
                {

                    lbImgTag.Text = ImgUtils.SWFTag(finalSrc, imgInfo.width, imgInfo.height, "");

                    divSize.Visible = true;
                    txWidth.Value = imgInfo.width.ToString();
                    txHeight.Value = imgInfo.height.ToString();
                }

                else if (imgInfo.isFLV)
                {
                    lbImgTag.Text = ImgUtils.FLVTag(finalSrc);

                    divSize.Visible = false;

                    // FLV and MP3 replace the whole info label with the name and a delete link
                    // that calls RemoveImg in the client script.
                    lbInfo.Text = $@"
<p class=""popis"">{TextUtils.GetAdminText("Imgs/OriginalName")}: {HttpUtility.HtmlEncode(imgInfo.originalName)}<br />
<span class=""linkN"" onclick=""RemoveImg();"">{TextUtils.GetAdminText("Imgs/Delete")}</span></p>";
                }

                else if (imgInfo.isMP3)
                {
                    lbImgTag.Text = ImgUtils.MP3Tag(finalSrc);

                    divSize.Visible = false;

                    lbInfo.Text = $@"
<p class=""popis"">{TextUtils.GetAdminText("Imgs/OriginalName")}: {HttpUtility.HtmlEncode(imgInfo.originalName)}<br />
<span class=""linkN"" onclick=""RemoveImg();"">{TextUtils.GetAdminText("Imgs/Delete")}</span></p>";
                }
                
                else if (imgInfo.isSVG)
                {
                    // SVG gets no width or height attributes, and its info omits pixel dimensions.
                    lbImgTag.Text = $@"<img src=""{finalSrc}"" />";
                    lbInfo.Text = $@"
<strong>{HttpUtility.HtmlEncode(imgInfo.originalName)}{nameInfo}</strong><span>{imgInfo.fileSizeAsText}</span>";
                }

                else
                {
                    const int imgMaxW = 386;
                    const int imgMaxH = 402;

                    // The preview box is 386 x 402; CalculateSize maps the stored size into it,
                    // and its result sets the img attributes.
                    ResizeDefinition resize = new ResizeDefinition(0, imgMaxW, 0, imgMaxH);
                    ResizeCalculation imgPosition = ImgUtils.CalculateSize(imgInfo.size, resize);

                    lbImgTag.Text = $@"<img src=""{finalSrc}"" width=""{imgPosition.width}"" height=""{imgPosition.height}"" />";
                }


                lbSelectImg.textNode = "Imgs/SelectOtherImg";
            }
            else
            {
                // With no image the preview shows a localized note, and the delete control is
                // hidden below.
                lbImgTag.Text = $@"<p class=""popis"">{TextUtils.GetAdminText("Imgs/NoImg")}</p>";
                lbInfo.Text = "&nbsp;";

                mDelete.Visible = false;
            }
        }

        protected void RegisterJsLibs()
        {
            // The client preview limits (390 x 372) are separate values from the 386 x 402 box
            // used by PripojImg.
            JsUtils.RegisterJsVariableOnce("imgPrevMaxW", 390);
            JsUtils.RegisterJsVariableOnce("imgPrevMaxH", 372);
            // The client script receives the configured maximum upload length along with the
            // FileTooLong message.
            JsUtils.RegisterJsVariableOnce("maxFileLength", Glob.UpMaxFileLength);
            JsUtils.RegisterJsVariableOnce("msgTrasferingData", TextUtils.GetAdminText("/Imgs/TrasferingData"));
            JsUtils.RegisterJsVariableOnce("msgServerSaving", TextUtils.GetAdminText("/Imgs/ServerSimpleSaving"));
            JsUtils.RegisterJsVariableOnce("msgDeleteConfirm", TextUtils.GetAdminText("/Imgs/DeleteConfirm"));
            JsUtils.RegisterJsVariableOnce("msgFileTooLong", TextUtils.GetAdminText("/Imgs/FileTooLong"));

            JsUtils.RegisterJsVariableOnce("labelSave", TextUtils.GetAdminText("/Main/Save"));
            JsUtils.RegisterJsVariableOnce("labelUpload", TextUtils.GetAdminText("/Main/Upload"));
            JsJellyLib.ImgSimpleUpload.Register();
        }
    }
}
