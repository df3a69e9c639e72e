/*
 * Checks and repairs the stored size variants of every image field. ImgChecker is handed to
 * MultipleUtils.ActionOnAllVariables as a per-variable callback. For each Img, ImgColItem or
 * SimpleImg field and each of its languages, it either collects ErrMsg entries in Check mode or
 * attempts fixes in Repair mode, ANDing the outcomes into repairResult. Each single variant is
 * judged by a fresh ImgValidator, which runs an ordered chain of checks in FindErr and then builds
 * a message or applies the repair for the first failure. Missing or wrongly sized variants are
 * regenerated by resizing the first variant whose file exists on disk, but only if that source is
 * large enough.
 */
using System;
using GalviRen;
using System.IO;
using System.Drawing;
using Bet.JellyPot.ImgResizing;

namespace Bet.JellyPot
{
    public class ImgCheckUtils
    {
        /// <summary>
        /// Returns every problem found across all variables; nothing on disk or in the database is
        /// changed in this mode.
        /// </summary>
        public static ErrCol CheckAll()
        {
            ImgChecker checker = new ImgChecker();
            checker.CheckAll(ImgChecker.CheckMode.Check);
            return checker.errs;
        }

        /// <summary>
        /// True only if every attempted repair succeeded; fields with image ID 0 count as
        /// successful.
        /// </summary>
        public static bool RepairAll()
        {
            ImgChecker checker = new ImgChecker();
            checker.CheckAll(ImgChecker.CheckMode.Repair);
            return checker.repairResult;
        }

        /// <summary>
        /// Formats an image ID for error details through VarIdUtils.CodeInt; both nested classes
        /// use it.
        /// </summary>
        protected static string ErrImgId(int imgID)
        {
            return VarIdUtils.CodeInt(imgID);
        }

        /// <summary>
        /// errs and repairResult accumulate over the whole walk, so a new checker is created for
        /// every CheckAll or RepairAll call.
        /// </summary>
        protected class ImgChecker
        {
            public enum CheckMode
            {
                Check, Repair
            }

            protected CheckMode _mode;

            public ErrCol errs { get; protected set; }
            public bool repairResult { get; protected set; }

            public ImgChecker()
            {
                errs = new ErrCol();
                repairResult = true;
            }

            /// <summary>
            /// _mode must be set before the walk, because the callback reads it on every image
            /// field.
            /// </summary>
            public void CheckAll(CheckMode mode)
            {
                _mode = mode;
                MultipleUtils.VariableAction a = new MultipleUtils.VariableAction(HledejObrazky);
                MultipleUtils.ActionOnAllVariables(a);
            }

            protected void HledejObrazky(Variable v, MultipleUtils.VariableType vType)
            {
                // Field types other than the three image kinds are skipped.
                foreach (CmsFieldType ft in v.varType)
                {
                    if (ft.typeName == CmsFieldTypeName.Img)
                    {
                        Bet.JellyPot.CmsFieldTypes.ImgType imgType = (Bet.JellyPot.CmsFieldTypes.ImgType)ft;
                        // The sizes to check come from the declaration named in imgType.sizes, not
                        // from the stored images.
                        ImgSizeInfo[] sizes = ImgSizeInfo.ReadSizes(imgType.sizes.declaringType, imgType.sizes.declaringField);

                        foreach (Language lang in LangUtils.GetLanguages(ft))
                        {
                            // The same field object is fetched for every language; the language
                            // passed on is what selects the image inside it.
                            IField f = v.GetField(ft.fieldName);
                            string fErrName = PathUtils.JoinVF(v.name, ft.fieldName);
                            ProcessImg(lang, f, sizes, fErrName);
                        }
                    }
                    else if (ft.typeName == CmsFieldTypeName.ImgColItem)
                    {
                        Bet.JellyPot.CmsFieldTypes.ImgColItemType imgColItemType = (Bet.JellyPot.CmsFieldTypes.ImgColItemType)ft;
                        ImgSizeInfo[] sizes = ImgSizeInfo.ReadSizes(imgColItemType.sizes.declaringType, imgColItemType.sizes.declaringField);
                        foreach (Language lang in LangUtils.GetLanguages(ft))
                        {
                            // Collection item images are read from the field named "item", and
                            // their errors name only the variable.
                            IField f = v.GetField("item");
                            string fErrName = v.name;
                            ProcessImg(lang, f, sizes, fErrName);
                        }

                    }
                    else if (ft.typeName == CmsFieldTypeName.SimpleImg)
                    {
                        Bet.JellyPot.CmsFieldTypes.SimpleImgType imgType = (Bet.JellyPot.CmsFieldTypes.SimpleImgType)ft;
                        foreach (Language lang in LangUtils.GetLanguages(ft))
                        {
                            IField f = v.GetField(ft.fieldName);
                            string fErrName = PathUtils.JoinVF(v.name, ft.fieldName);
                            // Simple images have no size list, so only their single stored variant
                            // is handled.
                            ProcessSimpleImg(lang, f, fErrName);
                        }
                    }
                }
            }

            protected void ProcessImg(Language lang, IField f, ImgSizeInfo[] sizes, string fErrName)
            {
                if (_mode == CheckMode.Check)
                {
                    CheckImg(lang, f, sizes, fErrName);
                }
                else if (_mode == CheckMode.Repair)
                {
                    bool bb = RepairImg(lang, f, sizes);
                    // bb is computed before the AND, so later fields are still repaired after a
                    // failure; only the overall result stays false.
                    repairResult = repairResult && bb;
                }
                else
                {
                    // Reached only if CheckMode has a value that is not handled above.
                    throw new WrongImplementationException("Ex 145");
                }
            }

            protected void ProcessSimpleImg(Language lang, IField f, string fErrName)
            {
                if (_mode == CheckMode.Check)
                {
                    CheckSimpleImg(lang, f, fErrName);
                }
                else if (_mode == CheckMode.Repair)
                {
                    bool bb = RepairSimpleImg(lang, f);
                    repairResult = repairResult && bb;
                }
                else
                {
                    throw new WrongImplementationException("Ex 159");
                }
            }

            protected void CheckImg(Language lang, IField f, ImgSizeInfo[] sizes, string fErrName)
            {
                // ID 0 means the field holds no image, so there is nothing to check.
                int imgID = ImgInfo.GetImgId(lang, f);
                if (imgID == 0) return;
                ImgInfoCol iInfoCol = ImgInfo.GetAllSizes(lang, f);

                // An image ID with no stored variant at all is reported once as fatal, and the
                // per-size checks are skipped.
                if (iInfoCol.Count == 0)
                {
                    ErrMsg e = new ErrMsg(ErrType.Fatal);
                    e.msg = "Chybí jakákoliv informace o obrázku.";
                    e.details = string.Format("field: {0}, imgID: {1}", fErrName, ErrImgId(imgID));
                    errs.Add(e);
                    return;
                }

                iInfoCol.SortBySize();
                // After SortBySize, the first variant whose file is on disk becomes the resize
                // source. It is null when no file exists; ImgValidator accepts that, and then
                // reports missing or wrongly sized variants as fatal.
                ImgInfo biggest = GetBiggestExisting(iInfoCol);

                foreach (ImgSizeInfo si in sizes)
                {
                    // Each configured size gets its own validator, which adds at most one message.
                    ErrMsg e = ImgValidator.Validate(imgID, si, biggest, fErrName);
                    if (e != null)
                    {
                        errs.Add(e);
                    }
                }
            }

            /// <summary>
            /// Depends on the order left by SortBySize; returns null when no variant file exists.
            /// </summary>
            protected static ImgInfo GetBiggestExisting(ImgInfoCol iInfoCol)
            {
                foreach (ImgInfo ii in iInfoCol)
                {
                    if (File.Exists(ii.fullLocalName))
                    {
                        return ii;
                    }
                }

                return null;
            }

            protected void CheckSimpleImg(Language lang, IField f, string fErrName)
            {
                int imgID = ImgInfo.GetImgId(lang, f);
                if (imgID == 0) return;
                ImgInfo iInfo = ImgInfo.GetForSimpleImg(lang, f);

                if (iInfo == null)
                {
                    ErrMsg e = new ErrMsg(ErrType.Fatal);
                    e.msg = "Chybí jakákoliv informace o obrázku.";
                    e.details = string.Format("field: {0}, imgID: {1}", fErrName, ErrImgId(imgID));
                    errs.Add(e);
                    return;
                }

                // Reads pathInfo from the field's own type, which decides whether the image should
                // sit on a secure path.
                Bet.JellyPot.CmsFieldTypes.SimpleImgType ft = (Bet.JellyPot.CmsFieldTypes.SimpleImgType)f.Type;
                ErrMsg emsg = ImgValidator.ValidateSimpleImg(iInfo, ft.pathInfo, fErrName);
                if (emsg != null)
                {
                    errs.Add(emsg);
                }
            }

            protected bool RepairImg(Language lang, IField f, ImgSizeInfo[] sizes)
            {
                int imgID = ImgInfo.GetImgId(lang, f);
                // No image counts as a successful repair, so it never lowers repairResult.
                if (imgID == 0) return true;
                ImgInfoCol iInfoCol = ImgInfo.GetAllSizes(lang, f);
                iInfoCol.SortBySize();

                // Without configured sizes, stored variants or a variant file on disk, there is
                // nothing to resize from, so the repair fails.
                if (sizes == null)
                {
                    return false;
                }

                if (iInfoCol.Count == 0)
                {
                    return false;
                }

                ImgInfo biggest = GetBiggestExisting(iInfoCol);
                if (biggest == null)
                {
                    return false;
                }
                bool bb = true;

                ImgSizeInfo orig = null;
                // The size whose name matches the source variant is held back and repaired last.
                // Every other size is therefore built from the source file before the source's own
                // entry can be rewritten.
                foreach (ImgSizeInfo si in sizes)
                {
                    if (biggest.sizeName == si.sizeName)
                    {
                        orig = si;
                    }
                    else
                    {
                        // bb && short-circuits: once one size fails, the remaining sizes of this
                        // image, including the held-back one, are not attempted.
                        bb = bb && ImgValidator.RepairImg(imgID, si, biggest);
                    }
                }

                if (orig != null)
                {
                    bb = bb && ImgValidator.RepairImg(imgID, orig, biggest);
                }

                return bb;
            }

            protected bool RepairSimpleImg(Language lang, IField f)
            {
                int imgID = ImgInfo.GetImgId(lang, f);
                if (imgID == 0) return true;
                ImgInfo iInfo = ImgInfo.GetForSimpleImg(lang, f);

                if (iInfo == null)
                {
                    return false;
                }

                Bet.JellyPot.CmsFieldTypes.SimpleImgType ft = (Bet.JellyPot.CmsFieldTypes.SimpleImgType)f.Type;
                bool bb = ImgValidator.RepairSimpleImg(iInfo, ft.pathInfo);

                return bb;
            }
        }

        /// <summary>
        /// Judges one image variant and can repair it; the variant is either one configured size of
        /// a sized image or a simple image. The constructor precomputes the expected size and
        /// whether a large enough source exists. FindErr then stores the first failing check in
        /// _errType, which both GetErrMsg and Repair read.
        /// </summary>
        protected class ImgValidator
        {
            private enum ImgErrType
            {
                /// <summary>
                /// FindErr checks these in its own order, with InvalidFilename last, and keeps only
                /// the first failure.
                /// </summary>
                OK, DontExistInDb, DontExistSecurePath, IncorectPathType,
                /// <summary>
                /// Nepovolené znaky
                /// </summary>
                InvalidFilename, DontExistOnDisc, WrongSizes
            }
            private int imgID;
            private ImgSizeInfo sizeInfo;
            private ImgInfo imgInfo;
            private PathInfo pInfo;
            // imginfo na Home.aspx se module je simple img, tam se jina PathInfo vytvari
            private bool isSimpleImg;
            private ImgInfo biggest;
            private string _fErrName;

            /// <summary>
            /// Written only by FindErr; until it runs it holds OK, the enum's zero value.
            /// </summary>
            private ImgErrType _errType;
            /// <summary>
            /// Expected size of this variant: the recalculated size when CheckSize finds a change,
            /// otherwise the recorded size.
            /// </summary>
            private Size resultSize;
            /// <summary>
            /// True when the source is at least as large as the needed image in both dimensions, so
            /// the variant can be rebuilt without enlarging. It also turns several error severities
            /// from fatal into warning.
            /// </summary>
            private bool existBigger;

            private string errImgId
            {
                get { return ImgCheckUtils.ErrImgId(imgID); }
            }

            protected ImgValidator(int imgID, ImgSizeInfo sizeInfo, ImgInfo biggestInfo, string fErrName)
            {
                this.imgID = imgID;
                this.sizeInfo = sizeInfo;
                this.biggest = biggestInfo;
                this._fErrName = fErrName;
                this.isSimpleImg = false;

                // Null when the database has no record of this size, which FindErr reports as
                // DontExistInDb.
                this.imgInfo = ImgInfo.Get(this.imgID, this.sizeInfo.sizeName);

                // A missing record is treated as size 0x0.
                Size origSize = imgInfo != null ? imgInfo.size : new Size(0, 0);
                Size placedSize = Size.Empty; // u umisteni (place) se z vetsiho obrazku bere jen obrazek uvnitr platna
                if (this.biggest != null && sizeInfo != null)
                {
                    ResizeCalculation resCalcu = CheckSize(origSize, biggest.size, this.sizeInfo);
                    if (resCalcu != null)
                    {
                        this.resultSize = resCalcu.size;
                    }
                    // With Place cropping, only the part inside the canvas, widthR by heightR, has
                    // to come from the source, so that part is compared with the source size.
                    ResizeCalculation fromBiggest = ImgUtils.CalculateSize(biggest.size, this.sizeInfo);
                    if (fromBiggest.cropMode == CropMode.Place)
                    {
                        placedSize = new Size(fromBiggest.widthR, fromBiggest.heightR);
                    }
                }

                // Size.Empty is 0x0, so this fallback also applies when CheckSize returned null.
                if (this.resultSize.IsEmpty)
                {
                    this.resultSize = origSize;
                }
                if (placedSize.IsEmpty)
                {
                    placedSize = this.resultSize;
                }

                // Example: if the needed image is 200x150 and the source is 800x600, existBigger
                // is true. A 100x75 source makes it false, and the variant cannot be rebuilt.
                this.existBigger = biggest != null && placedSize.Width <= biggest.width && placedSize.Height <= biggest.height;
            }

            /// <summary>
            /// Simple images have no source variant: biggest stays null and existBigger false.
            /// CreateFromBiggest therefore always fails for them, and their missing-file error is
            /// fatal.
            /// </summary>
            protected ImgValidator(ImgInfo iInfo, PathInfo pInfo, string fErrName)
            {
                this.imgInfo = iInfo;
                this.imgID = imgInfo.imgID;
                this.pInfo = pInfo;
                this._fErrName = fErrName;
                isSimpleImg = true;
                existBigger = false;
            }

            public static ErrMsg Validate(int imgID, ImgSizeInfo sizeInfo, ImgInfo biggest, string fErrName)
            {
                ImgValidator validator = new ImgValidator(imgID, sizeInfo, biggest, fErrName);
                validator.FindErr();
                ErrMsg emsg = validator.GetErrMsg();
                return emsg;
            }

            public static ErrMsg ValidateSimpleImg(ImgInfo iInfo, PathInfo pInfo, string fErrName)
            {
                ImgValidator validator = new ImgValidator(iInfo, pInfo, fErrName);
                validator.FindErr();
                ErrMsg emsg = validator.GetErrMsg();
                return emsg;
            }

            public static bool RepairImg(int imgID, ImgSizeInfo sizeInfo, ImgInfo biggest)
            {
                // No field name is passed, because repair mode builds no messages.
                ImgValidator validator = new ImgValidator(imgID, sizeInfo, biggest, null);
                validator.FindErr();

                bool bb = true;
                // Repair runs only after a failed check; an OK variant counts as success.
                if (validator._errType != ImgErrType.OK)
                {
                    bb = validator.Repair();
                }

                return bb;
            }

            public static bool RepairSimpleImg(ImgInfo iInfo, PathInfo pInfo)
            {
                ImgValidator validator = new ImgValidator(iInfo, pInfo, null);
                validator.FindErr();

                bool bb = true;
                if (validator._errType != ImgErrType.OK)
                {
                    bb = validator.Repair();
                }

                return bb;
            }

            /// <summary>
            /// Only the first failing check is recorded. The size check is skipped for simple
            /// images. The later checks still guard against a null imgInfo, although only the first
            /// check can see one.
            /// </summary>
            private void FindErr()
            {
                if (!ExistInDb())
                {
                    _errType = ImgErrType.DontExistInDb;
                }
                else if (!ExistSecurePath())
                {
                    _errType = ImgErrType.DontExistSecurePath;
                }
                else if (!IsCorrectPathType())
                {
                    _errType = ImgErrType.IncorectPathType;
                }
                else if (!ExistOnDisc())
                {
                    _errType = ImgErrType.DontExistOnDisc;
                }
                else if (!isSimpleImg && !IsCorrectSize())
                {
                    _errType = ImgErrType.WrongSizes;
                }
                else if (!IsCorrectFileName())
                {
                    _errType = ImgErrType.InvalidFilename;
                }
                else
                {
                    _errType = ImgErrType.OK;
                }
            }

            /// <summary>
            /// true - opraveno
            /// </summary>
            /// <returns></returns>
            private bool Repair()
            {
                bool bb = false;

                // A missing record, a missing file and a wrong size are all fixed by regenerating
                // from the source. DontExistSecurePath has no case, so it falls to default and
                // returns false.
                switch (_errType)
                {
                    case ImgErrType.DontExistInDb:
                        bb = CreateFromBiggest();
                        break;
                    case ImgErrType.DontExistOnDisc:
                        bb = CreateFromBiggest();
                        break;
                    case ImgErrType.WrongSizes:
                        bb = CreateFromBiggest();
                        break;
                    case ImgErrType.InvalidFilename:
                        bb = Rename();
                        break;
                    case ImgErrType.IncorectPathType:
                        bb = CopyFileOnRightPathType();
                        break;
                    case ImgErrType.OK:
                        bb = true;
                        break;
                    default:
                        break;
                }

                return bb;
            }

            /// <summary>
            /// OK falls to default and yields null, so callers add nothing.
            /// </summary>
            private ErrMsg GetErrMsg()
            {
                switch (_errType)
                {
                    case ImgErrType.DontExistInDb:
                        return DontExistInDbErrMsg();
                    case ImgErrType.DontExistSecurePath:
                        return DontExistSecurePathErrMsg();
                    case ImgErrType.DontExistOnDisc:
                        return DontExistOnDiscErrMsg();
                    case ImgErrType.IncorectPathType:
                        return IncorectPathTypeErrMsg();
                    case ImgErrType.InvalidFilename:
                        return InvalidFileNameErrMsg();
                    case ImgErrType.WrongSizes:
                        return WrongSizeErrMsg();
                    default:
                        return null;
                }
            }

            private bool ExistInDb()
            {
                return imgInfo != null;
            }

            private bool ExistSecurePath()
            {
                if (imgInfo == null)
                {
                    return true;
                }
                else if (imgInfo.isOnSecurePath)
                {
                    // Looks the name up among the SecurePaths entries of runtime.config; an image
                    // on a secure path whose name is not configured fails here.
                    System.Xml.XmlNode n = RuntimeConfig.Current.GetNode(string.Format("//SecurePaths/SecurePath[@name=\"{0}\"]", imgInfo.pathInfo.securePathName));
                    return n != null;
                }

                return true;
            }

            private bool IsCorrectPathType()
            {
                if (imgInfo == null)
                {
                    return true;
                }
                // Example: a variant stored on a secure path whose size definition asks for a
                // public path makes the two flags differ, which yields IncorectPathType.
                bool b = isSimpleImg ? pInfo.isOnSecurePath : sizeInfo.pathInfo.isOnSecurePath;
                return imgInfo.isOnSecurePath == b;
            }

            private bool ExistOnDisc()
            {
                if (imgInfo == null)
                {
                    return true;
                }
                bool b = File.Exists(imgInfo.fullLocalName);

                return b;
            }

            private bool IsCorrectSize()
            {
                if (imgInfo == null)
                {
                    return true;
                }
                // Can fail only when CheckSize produced a size different from the recorded one,
                // since resultSize otherwise equals it.
                return resultSize == imgInfo.size;
            }

            private bool IsCorrectFileName()
            {
                if (imgInfo == null)
                {
                    return true;
                }
                string fn = imgInfo.nameOnServer;
                // The name is valid when FileUtils.SouborNazevAscii leaves it unchanged.
                string namE = FileUtils.SouborNazevAscii(fn);
                return fn == namE;
            }

            private bool CreateFromBiggest()
            {
                if (biggest == null)
                {
                    return false;
                }

                // Refuses to enlarge: the needed image must fit inside the source.
                if (!existBigger)
                {
                    return false;
                }

                using (System.Drawing.Bitmap biggestImg = new Bitmap(biggest.fullLocalName))
                {
                    // The size is recalculated from the loaded bitmap rather than from the
                    // recorded source size, so the file on disk decides the result.
                    ResizeCalculation resCalcu = ImgUtils.CalculateSize(biggestImg.Size, sizeInfo);
                    using (Bitmap resizedImg = ImgUtils.Resize(biggestImg, resCalcu, sizeInfo.GetResizeParams()))
                    {
                        ImgUtils.CopyExifInformation(biggestImg, resizedImg);
                        // The new file is named after the source's originalName and saved on the
                        // path type this size asks for. The database record for this size is then
                        // pointed at it.
                        PathInfo newPath = ImgUtils.SaveToDisk(resizedImg, sizeInfo.pathInfo, sizeInfo.sizeName, biggest.originalName, sizeInfo.quality);
                        ImgDbUtils.SaveSize(imgID, sizeInfo.sizeName, newPath, resizedImg.Width, resizedImg.Height, resCalcu.isOrigRatio);
                    }
                }

                // The variable that owns the source is reloaded and resaved; if it is missing,
                // that step is skipped without failing the repair.
                Variable var = Variable.GetById(biggest.varID, NotFoundMode.ReturnNull);
                if (var != null)
                {
                    var.Resave();
                }
                return true;
            }

            private bool Rename()
            {
                bool result = false;
                if (imgInfo == null)
                {
                    return result;
                }

                string fileName = FileUtils.SouborNazevAscii(imgInfo.nameOnServer);
                PathInfo newPath = imgInfo.pathInfo.CopyForUniqueFileName(fileName);

                if (File.Exists(imgInfo.fullLocalName))
                {
                    string s = isSimpleImg ? "default" : sizeInfo.sizeName;
                    // Nothing is written when the target secure directory does not exist, and the
                    // rename reports failure.
                    if (SecurePathIsExistsOnDisk(newPath.securePathName))
                    {
                        Directory.CreateDirectory(newPath.fullDirLocalPath);
                        // The file is copied, not moved. The old file stays on disk, and only the
                        // database path for this size, or for "default" on simple images, changes.
                        File.Copy(imgInfo.fullLocalName, newPath.fullLocalName);
                        ImgDbUtils.PathEdit(imgInfo.imgID, s, newPath);
                        result = true;
                    }
                }

                return result;
            }

            private bool CopyFileOnRightPathType()
            {
                bool result = false;
                // If the file exists, it is copied onto the path type that the size or simple
                // image requires. Otherwise the variant is rebuilt from the source, which always
                // fails for simple images.
                if (imgInfo != null && File.Exists(imgInfo.fullLocalName))
                {
                    PathInfo pInf = isSimpleImg ? pInfo : sizeInfo.pathInfo;
                    string sName = isSimpleImg ? "default" : sizeInfo.sizeName;
                    PathInfo newPath = pInf.CopyForUniqueFileName(imgInfo.nameOnServer);
                    if (SecurePathIsExistsOnDisk(newPath.securePathName))
                    {
                        Directory.CreateDirectory(newPath.fullDirLocalPath);
                        File.Copy(imgInfo.fullLocalName, newPath.fullLocalName);
                        ImgDbUtils.PathEdit(imgID, sName, newPath);
                        result = true;
                    }                    
                }
                else
                {
                    result = CreateFromBiggest();
                }

                return result;
            }

            private bool SecurePathIsExistsOnDisk(string securePathName)
            {
                // A null name means the path is not a secure one and needs no directory check.
                if (securePathName == null)
                {
                    return true;
                }
                SecurePathInfo sInfo = SecurePathInfo.Get(securePathName);
                return Directory.Exists(sInfo.fullLocalPath);
            }

            #region Error Messages

            private ErrMsg DontExistInDbErrMsg()
            {
                // Severity follows whether the variant can be rebuilt: a warning when a large
                // enough source exists, fatal otherwise.
                ErrMsg emsg = existBigger ? new ErrMsg(ErrType.Warning) : new ErrMsg(ErrType.Fatal);
                // Uses sizeInfo because imgInfo is null in this case.
                emsg.msg = string.Format("V databázi nejsou zapsány informace o obrázku ve velikosti {0}.", sizeInfo.sizeName);
                emsg.details = string.Format("field: {0}, imgID: {1}", _fErrName, errImgId);
                return emsg;
            }

            private ErrMsg DontExistSecurePathErrMsg()
            {
                ErrMsg emsg = new ErrMsg(ErrType.Fatal);
                emsg.msg = "Obrázek je uložený na zabezpečené cestě, která v runtime.config není definovaná.";
                emsg.details = string.Format("field: {0}, imgID: {1}, sizeName: {2}, securePath: {3}",
                    _fErrName, errImgId, imgInfo.sizeName, imgInfo.pathInfo.securePathName);
                return emsg;
            }

            private ErrMsg DontExistOnDiscErrMsg()
            {
                ErrMsg emsg = existBigger ? new ErrMsg(ErrType.Warning) : new ErrMsg(ErrType.Fatal);
                if (isSimpleImg)
                {
                    emsg.msg = string.Format("Obrázek chybí na disku.");
                }
                else
                {
                    emsg.msg = string.Format("Obrázek velikosti {0} chybí na disku.", sizeInfo.sizeName);
                }
                emsg.details = string.Format("field: {0}, imgID: {1}, file: {2}", _fErrName, errImgId, imgInfo.pathInfo.dbPath);
                return emsg;
            }

            private ErrMsg IncorectPathTypeErrMsg()
            {
                // A warning when the file can still be copied to the right path type or rebuilt
                // from the source.
                ErrMsg emsg = File.Exists(imgInfo.fullLocalName) || existBigger ? new ErrMsg(ErrType.Warning) : new ErrMsg(ErrType.Fatal);
                emsg.msg = "Obrázek je uložený na chybném typu cesty.";
                emsg.details = string.Format("field: {0}, imgID: {1}, sizeName: {2}, file: {3}",
                    _fErrName, errImgId, imgInfo.sizeName, imgInfo.pathInfo.dbPath);
                return emsg;
            }

            private ErrMsg InvalidFileNameErrMsg()
            {
                // Always a warning: this check runs only after the file was found on disk, so it
                // can still be renamed.
                ErrMsg emsg = new ErrMsg(ErrType.Warning);
                emsg.msg = "Název obrázku obsahuje nevhodné znaky.";
                emsg.details = string.Format("field: {0}, imgID: {1}, sizeName: {2}, file: {3}, path: {4}",
                    _fErrName, errImgId, imgInfo.sizeName, imgInfo.nameOnServer, imgInfo.pathInfo.dbPath);
                return emsg;
            }

            private ErrMsg WrongSizeErrMsg()
            {
                ErrMsg emsg = existBigger ? new ErrMsg(ErrType.Warning) : new ErrMsg(ErrType.Fatal);
                emsg.msg = string.Format("Obrázek velikosti {0} má chybné rozměry.", sizeInfo.sizeName);
                emsg.details = string.Format("požadovaná velikost: {0} x {1}, zapsaná velikost: {2} x {3}; field: {4}, imgID: {5}, file: {6}",
                    resultSize.Width, resultSize.Height, imgInfo.width, imgInfo.height, _fErrName, errImgId, imgInfo.nameOnServer);
                return emsg;
            }

            #endregion Error Messages

            protected ResizeCalculation CheckSize(Size origSize, Size bigSize, ImgSizeInfo sInfo)
            {
                // First tests the recorded size against resizeDef alone; only if that changes it
                // is the size recalculated from the source with the full size info. Example: if
                // resizeDef maps 210x150 to 200x143, the size is recomputed from the source; a
                // result of 200x150 still differs from 210x150, so it is returned and WrongSizes
                // follows.
                ResizeCalculation resCalcu = ImgUtils.CalculateSize(origSize, sInfo.resizeDef);
                if (resCalcu.size != origSize)
                {
                    resCalcu = ImgUtils.CalculateSize(bigSize, sInfo);
                }

                // Null means the recorded size is already correct, and the constructor then keeps
                // the recorded size as resultSize.
                if (resCalcu.size == origSize)
                {
                    resCalcu = null;
                }

                return resCalcu;
            }
        }
    }
}
