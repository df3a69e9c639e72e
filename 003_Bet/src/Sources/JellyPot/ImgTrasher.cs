/*
 * Finds uploaded files on disk that no CMS variable references any more, and moves them to a trash
 * folder or deletes them, depending on Glob.TrashMethod. Proceed runs a fixed sequence. It
 * collects the referenced paths from every variable's image and file fields into dbFiles and walks
 * the upload roots and secure paths into discFiles. It then handles the files present on disk but
 * not referenced, purges unlinked image and file rows, and removes the subdirectories left empty.
 * Each phase reads the fields the previous one filled, so the order inside Proceed must be kept.
 * countFiles and errs describe the latest run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalviRen;
using Bet.AppBase;
using Bet.JellyPot.CmsFieldTypes;
using System.IO;
using Bet.JellyPot.Admin;

namespace Bet.JellyPot
{
    public class ImgTrasher
    {
        #region TrashMethod

        public enum TrashMethod
        {
            Move,
            Delete
        }

        #endregion

        #region protected variables

        /// <summary>
        /// Full paths, normalised with Path.GetFullPath, of every file referenced by a variable
        /// field, compared with the default case-sensitive comparer.
        /// </summary>
        protected HashSet<string> dbFiles;
        protected List<TrashFileInfo> discFiles;
        /// <summary>
        /// Case-insensitive set of directories already walked, so a root listed twice or nested
        /// inside another root is scanned only once and its files are not queued twice.
        /// </summary>
        protected HashSet<string> processedDirs;
        /// <summary>
        /// Subdirectories below the roots in discovery order, so each parent comes before its
        /// children; roots are never added.
        /// </summary>
        protected List<DirectoryInfo> dirToDelete;

        #endregion

        #region public properties

        /// <summary>
        /// Number of unreferenced files found in the last run, including those whose move or delete
        /// failed.
        /// </summary>
        public int countFiles { get; protected set; }
        public ErrCol errs { get; protected set; }

        #endregion

        #region public method

        /// <summary>
        /// dbFiles must be complete before DiffList runs. MoveFiles creates the errs that
        /// DeleteEmptyDirs appends to, and directories can only become empty after their files have
        /// gone.
        /// </summary>
        public void Proceed()
        {
            ReadAllFromDb();
            ReadAllFromDisk();
            List<TrashFileInfo> diffFiles = DiffList();
            MoveFiles(diffFiles.ToArray());
            ImgDbUtils.DeleteUnlinked();
            FileDbUtils.DeleteUnlinked();
            DeleteEmptyDirs();
        }

        #endregion

        #region compute data

        private void ReadAllFromDb()
        {
            dbFiles = new HashSet<string>();

            MultipleUtils.ActionOnAllVariables(ReadFromVariable);
        }

        private void ReadFromVariable(Variable v, MultipleUtils.VariableType vType)
        {
            foreach (CmsFieldType cf in v.varType)
            {
                // Img, ImgColItem and SimpleImg fields add all stored sizes for each of the
                // field's languages; this is a separate if from the File check below.
                if (cf.typeName == CmsFieldTypeName.Img || cf.typeName == CmsFieldTypeName.ImgColItem)
                {
                    ImgType it = (ImgType)cf;
                    string imgFieldPath = PathUtils.JoinVF(v.varType.name, cf.fieldName);

                    foreach (Language lang in LangUtils.GetLanguages(cf))
                    {
                        ProcessImg(lang, v.GetField(cf.fieldName));
                    }
                }
                else if (cf.typeName == CmsFieldTypeName.SimpleImg)
                {
                    SimpleImgType si = (SimpleImgType)cf;
                    string siFieldPath = PathUtils.JoinVF(v.varType.name, cf.fieldName);

                    foreach (Language lang in LangUtils.GetLanguages(cf))
                    {
                        ProcessImg(lang, v.GetField(cf.fieldName));
                    }
                }

                if (cf.typeName == CmsFieldTypeName.File || cf.typeName == CmsFieldTypeName.FileColItem)
                {
                    string fileFieldPath = PathUtils.JoinVF(v.varType.name, cf.fieldName);

                    foreach (Language lang in LangUtils.GetLanguages(cf))
                    {
                        IField f = v.GetField(cf.fieldName);
                        ProcessFile(lang, f);
                    }
                }
            }
        }

        private void ProcessImg(Language lang, IField f)
        {
            ImgInfoCol imgInfoCol = ImgInfo.GetAllSizes(lang, f);

            foreach (ImgInfo im in imgInfoCol)
            {
                // Normalised with GetFullPath so the path matches the FullName form that directory
                // enumeration produces for the same file.
                dbFiles.Add(Path.GetFullPath(im.fullLocalName));
            }
        }

        private void ProcessFile(Language lang, IField f)
        {
            FileInfo im = FileInfo.Get(lang, f);

            // A field with no file for this language adds nothing.
            if (im != null)
            {
                dbFiles.Add(Path.GetFullPath(im.fullLocalName));
            }
        }

        private void ReadAllFromDisk()
        {
            discFiles = new List<TrashFileInfo>();
            processedDirs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            dirToDelete = new List<DirectoryInfo>();

            // The second argument becomes the first folder under the trash root: "imgs", "files"
            // or the secure path's name.
            ReadAllFromDir(Path.GetFullPath(Glob.LocalAppPath + Glob.UpImgsPath), "imgs");
            ReadAllFromDir(Path.GetFullPath(Glob.LocalAppPath + Glob.UpFilesPath), "files");

            foreach (SecurePathInfo spi in SecurePathInfo.GetAllSecurePaths())
            {
                ReadAllFromDir(spi.fullLocalPath, spi.name);
            }
        }

        private void ReadAllFromDir(string path, string trashName)
        {
            DirectoryInfo di = new DirectoryInfo(path);

            ReadAllFromDir(di, trashName, path, false);
        }

        private void ReadAllFromDir(DirectoryInfo dirInfo, string trashName, string rootPath, bool canDeleteDir)
        {

            // A directory is marked as processed before the existence check, so a missing path is
            // also visited only once.
            if (processedDirs.Contains(dirInfo.FullName))
            {
                return;
            }
            processedDirs.Add(dirInfo.FullName);

            if (!dirInfo.Exists)
            {
                return;
            }

            // Roots arrive with canDeleteDir false and every recursive call passes true, so only
            // subdirectories can ever be removed.
            if (canDeleteDir)
            {
                dirToDelete.Add(dirInfo);
            }

            foreach (System.IO.FileInfo fi in dirInfo.GetFiles())
            {
                TrashFileInfo file = new TrashFileInfo(fi.FullName, trashName, rootPath);
                discFiles.Add(file);
            }

            foreach (DirectoryInfo di in dirInfo.GetDirectories())
            {
                ReadAllFromDir(di, trashName, rootPath, true);
            }
        }

        private List<TrashFileInfo> DiffList()
        {
            List<TrashFileInfo> diff = new List<TrashFileInfo>();

            foreach (TrashFileInfo fi in discFiles)
            {
                // For example, a file on disk whose full path appears in no field ends up in the
                // result; the match is exact and case-sensitive.
                if (!dbFiles.Contains(fi.fullLocalPath))
                {
                    diff.Add(fi);
                }
            }

            return diff;
        }

        #endregion

        #region process files

        private void MoveFiles(TrashFileInfo[] files)
        {
            // Both countFiles and errs are reset here. A failure on one file is recorded and the
            // loop moves on to the next; any other TrashMethod value leaves the file untouched.
            countFiles = files.Length;
            errs = new ErrCol();

            foreach (TrashFileInfo tfi in files)
            {
                try
                {
                    if (Glob.TrashMethod == TrashMethod.Move)
                    {
                        tfi.MoveToTrash();
                    }
                    else if (Glob.TrashMethod == TrashMethod.Delete)
                    {
                        tfi.DeleteFile();
                    }
                }
                catch (Exception e)
                {
                    ErrMsg errMsg = new ErrMsg(ErrType.Error, string.Format("Při mazání souboru \"{0}\" došlo k chybě.", tfi.fullLocalPath), e.Message);

                    errs.Add(errMsg);
                }
            }
        }

        private void DeleteEmptyDirs()
        {
            // Reversing the list in place handles children before their parents, so a parent whose
            // only contents were empty subdirectories is also empty by the time it is checked.
            dirToDelete.Reverse();

            foreach (DirectoryInfo di in dirToDelete)
            {
                if (di.GetDirectories().Length == 0 && di.GetFiles().Length == 0)
                {
                    try
                    {
                        di.Delete();
                    }
                    catch (Exception e)
                    {
                        ErrMsg errMsg = new ErrMsg(ErrType.Error, string.Format("Při mazání adresáře \"{0}\" došlo k chybě.", di.FullName), e.Message);

                        errs.Add(errMsg);
                    }
                }
            }
        }

        #endregion

        #region nested classes

        public class TrashFileInfo
        {
            public string fullLocalPath { get; protected set; }
            public string trashSubPath { get; protected set; }

            public TrashFileInfo(string fullLocalPath, string trashName, string rootPath)
            {
                rootPath = rootPath.Replace('\\', '/');
                string normLocalPath = fullLocalPath.Replace('\\', '/');
                // The file must lie strictly below rootPath, matched case-insensitively; otherwise
                // the constructor throws.
                if (!normLocalPath.StartsWith_ext(rootPath + '/', Case.Insenzitive))
                {
                    throw new WrongImplementationException("Ex 44");
                }
                this.fullLocalPath = fullLocalPath;

                string plusPath = normLocalPath.RemovePrefix(rootPath, Case.Insenzitive);
                trashSubPath = '/' + trashName + plusPath;
            }

            #region public methods

            public void MoveToTrash()
            {
                string name = Path.GetFileName(fullLocalPath);
                string newPath = Glob.TrashLocalPath + trashSubPath;
                string newDir = Path.GetDirectoryName(newPath);

                // Rebuilds the file's folder structure under Glob.TrashLocalPath; this does
                // nothing when the directory already exists.
                Directory.CreateDirectory(newDir);
                // File.Move fails if the destination already exists, so the name is first replaced
                // by FileUtils.UniqueFileName's result for newDir.
                name = FileUtils.UniqueFileName(newDir, name, 0, 4);

                File.Move(fullLocalPath, newDir + '/' + name);
            }

            public void DeleteFile()
            {
                File.Delete(fullLocalPath);
            }

            #endregion
        }

        #endregion
    }
}
