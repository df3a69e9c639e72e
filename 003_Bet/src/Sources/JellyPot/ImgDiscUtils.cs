/*
 * Validates uploaded images and media for CMS fields, then writes them to disk and records them in
 * the database. Each public overload builds ImgFieldRights from the type path and field name and
 * throws when canEdit is false. It then calls the internal overload, which collects problems in an
 * ErrCol instead of throwing, and turns any collected messages into one CmsException, joined by
 * newlines. SaveSimpleImg accepts several media extensions and stores one "default" size. SaveImg
 * accepts only JPEG and writes one file per size configured for the field, resizing where needed.
 */
using System;
using System.Web;
using System.IO;
using GalviRen;
using Bet.AppBase;
using Bet.JellyPot.CmsFieldTypes;
using Bet.JellyPot.Admin;
using Bet.JellyPot.ImgResizing;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Bet.JellyPot
{
    public static class ImgDiscUtils
    {
        /// <summary>
        /// Fallback dimensions for .swf uploads, used separately for width and height when the
        /// caller passes a value below 1.
        /// </summary>
        const int swfDefaultWidth = 200;
        const int swfDefaultHeight = 130;


        /// <summary>
        /// The extension comes from the uploaded file path fullFileName, not from originalName;
        /// returns the id of the new image record.
        /// </summary>
        public static int SaveSimpleImg(string typePath, string fieldName, string fullFileName, string originalName, string alt, string link, int w, int h)
        {
            ErrCol errs = new ErrCol();
            ImgFieldRights imgRights = new ImgFieldRights(typePath, fieldName);

            if (!imgRights.canEdit)
            {
                throw new CmsException("Nedostatečná práva pro uložení obrázku.");
            }

            string ext = Path.GetExtension(fullFileName);
            int id = SaveSimpleImg(imgRights, fullFileName, originalName, ext, alt, link, w, h, ref errs);

            if (errs.isErrs)
            {
                throw new CmsException(string.Join(Environment.NewLine, errs.errMsgs));
            }

            return id;
        }

        /// <summary>
        /// Returns the new image id, or 0 when the file is rejected; in that case the reason is
        /// added to errs and nothing is written. Alt and link are forced to empty strings when the
        /// field's rights do not allow them.
        /// </summary>
        internal static int SaveSimpleImg(ImgFieldRights imgRights, string imgPath, string originalName, string ext, string alt, string link, int w, int h, ref ErrCol errs)
        {
            bool allOk = true;
            string errorMessage = null;
            int ret = 0;

            alt = alt ?? "";
            link = link ?? "";

            if (!imgRights.canEditAlt)
            {
                alt = "";
            }

            if (!imgRights.isClickable)
            {
                link = "";
            }

            // The extension is lowercased, so ".JPG" matches ".jpg"; a null extension falls
            // through to the final else and is rejected as a bad type.
            string lowerExt = ext == null ? null : ext.ToLowerInvariant();
            if (lowerExt == ".jpg" || lowerExt == ".gif" || lowerExt == ".png")
            {
                using (Bitmap img = ImgUtils.LoadImgFromFile(imgPath))
                {
                    if (img == null)
                    {
                        allOk = false;
                        errorMessage = TextUtils.GetAdminText("Imgs/SimpleImg/BadType");
                    }
                    else
                    {
                        // For raster images the caller's w and h are discarded and replaced by the
                        // bitmap's real pixel size.
                        w = img.Width;
                        h = img.Height;
                    }
                }
            }
            else if (lowerExt == ".svg")
            {
                w = 0;
                h = 0;
            }
            else if (lowerExt == ".swf")
            {
                // For example, w = 0 and h = 300 are stored as 200 x 300.
                if (w < 1) w = swfDefaultWidth;
                if (h < 1) h = swfDefaultHeight;
            }
            else if (lowerExt == ".flv")
            {
                if (ImgUtils.RawFLVTag == "")
                {
                    allOk = false;
                    errorMessage = TextUtils.GetAdminText("Imgs/SimpleImg/NoVideo");
                }

                // The size is stored as 0 x 0 even when the tag check fails, though nothing is
                // saved in that case.
                w = 0;
                h = 0;
            }
            else if (lowerExt == ".mp3")
            {
                if (ImgUtils.RawMP3Tag == "")
                {
                    allOk = false;
                    errorMessage = TextUtils.GetAdminText("Imgs/SimpleImg/NoSound");
                }

                w = 0;
                h = 0;
            }
            else
            {
                allOk = false;
                errorMessage = TextUtils.GetAdminText("Imgs/SimpleImg/BadType");
            }

            if (allOk)
            {
                // Disk first, because SaveSize needs the returned PathInfo; the record must exist
                // before SaveSize so its id can be passed.
                PathInfo pi = ImgUtils.SaveOriginalToDisk(imgPath, ext, imgRights.GetPathInfo(), "default", originalName);
                ret = ImgDbUtils.Add(0, imgRights.fieldNameForDb, originalName, alt, link);
                ImgDbUtils.SaveSize(ret, "default", pi, w, h, true);
            }

            if (errorMessage != null)
            {
                errs.Add(errorMessage);
            }

            return ret;
        }



        public static int SaveImg(string typePath, string fieldName, string fullFileName, string originalName, string alt)
        {
            ErrCol errs = new ErrCol();
            ImgFieldRights imgRights = new ImgFieldRights(typePath, fieldName);

            if (!imgRights.canEdit)
            {
                throw new CmsException("Nedostatečná práva pro uložení obrázku.");
            }

            int id = SaveImg(imgRights, fullFileName, originalName, alt, ref errs);

            if (errs.isErrs)
            {
                throw new CmsException(string.Join(Environment.NewLine, errs.errMsgs));
            }

            return id;
        }

        /// <summary>
        /// Returns the new image id, or 0 when the file cannot be loaded or is not a JPEG; errors
        /// go to errs.
        /// </summary>
        internal static int SaveImg(ImgFieldRights imgRights, string imgPath, string originalName, string alt, ref ErrCol errs)
        {
            int ret = 0;
            bool allOk = true;
            string errorMessage = null;


            alt = alt ?? "";

            if (!imgRights.canEditAlt)
            {
                alt = "";
            }

            using (Bitmap img = ImgUtils.LoadImgFromFile(imgPath))
            {
                if (img == null)
                {
                    allOk = false;
                    errorMessage = TextUtils.GetAdminText("Imgs/Img/BadType");
                }

                // The allOk guard keeps IsJpg from ever receiving a null bitmap.
                if (allOk && !ImgUtils.IsJpg(img))
                {
                    allOk = false;
                    errorMessage = TextUtils.GetAdminText("Imgs/Img/BadType");
                }

                if (allOk)
                {
                    // The record is created before the sizes loop so that every size row can
                    // reference ret.
                    ret = ImgDbUtils.Add(0, imgRights.fieldNameForDb, originalName, alt, "");

                    ImgSizeInfo[] sis = imgRights.GetSizes();

                    foreach (ImgSizeInfo si in sis)
                    {
                        ResizeCalculation rc = ResizeCalculation.CalculateSize(img.Size, si);
                        // A size is re-encoded when CalculateSize reports a change or the size is
                        // configured with allwaysResize; otherwise the original file is reused.
                        bool isResize = rc.isSizeChange || si.allwaysResize;


                        if (isResize)
                        {
                            using (Bitmap imgOut = ImgUtils.Resize(img, rc, si.GetResizeParams()))
                            {
                                // The resized bitmap gets the source's EXIF data before it is
                                // saved with the size's quality setting.
                                ImgUtils.CopyExifInformation(img, imgOut);

                                PathInfo pi = ImgUtils.SaveToDisk(imgOut, si.pathInfo, si.sizeName, originalName, si.quality);
                                ImgDbUtils.SaveSize(ret, si.sizeName, pi, imgOut.Width, imgOut.Height, rc.isOrigRatio);
                            }
                        }
                        else
                        {
                            // The unchanged original is copied with a .jpg extension and stored
                            // with the source dimensions and isOrigRatio true.
                            PathInfo pi = ImgUtils.SaveOriginalToDisk(imgPath, ".jpg", si.pathInfo, si.sizeName, originalName);
                            ImgDbUtils.SaveSize(ret, si.sizeName, pi, img.Width, img.Height, true);
                        }
                    }
                }
            }
            if (errorMessage != null)
            {
                errs.Add(errorMessage);
            }

            return ret;
        }



    }
}
