using System;

namespace GalviRen
{
	/// <summary>
	/// Práce s cestou k souboru.
	/// </summary>
	public static class PathUtils
	{
        /// <summary>
        /// Spojí cesty použitím jednoho lomítka.
        /// </summary>
        /// <param name="paths">Pole cest.</param>
        /// <returns>Spojená cesta.</returns>
        public static string CombineS(params string[] paths)
        {
            return Combine(PathSeparator.Slash, paths);
        }

        /// <summary>
        /// Spojí cesty použitím zpětného lomítka.
        /// </summary>
        /// <param name="paths">Pole cest.</param>
        /// <returns>Spojená cesta.</returns>
        public static string CombineBS(params string[] paths)
        {
            return Combine(PathSeparator.Backslash, paths);
        }

        /// <summary>
        /// Spojí cesty použitím zadaného oddělovače.
        /// </summary>
        /// <param name="sep">Oddělovač pro výstupní cestu.</param>
        /// <param name="paths">Pole cest.</param>
        /// <returns>Spojená cesta.</returns>
        public static string Combine(PathSeparator sep, params string[] paths)
        {
            if (paths == null)
                return null;

            if (paths.Length == 0)
                return null;

            string res = paths[0];
            for (int i = 1; i < paths.Length; i++)
            {
                res = PathUtils.Combine(sep, res, paths[i]);
            }
            return res;
        }

        /// <summary>
        /// Spojí dvě cesty.
        /// </summary>
        /// <param name="sep">Oddělovač pro výstupní cestu.</param>
        /// <param name="pathA">Levá cesta.</param>
        /// <param name="pathB">Pravá cesta.</param>
        /// <returns>Spojená cesta.</returns>
        [HasTest("T1", "T4")]
        public static string Combine(PathSeparator sep, string pathA, string pathB)
        {
            if (pathA == null && pathB == null)
                return null;
            if (pathA == null)
                pathA = "";
            if (pathB == null)
                pathB = "";
            
            string sepStr = "";
            if (pathA.Length > 0 && !pathA.EndsWith("/") && !pathA.EndsWith("\\") && pathB.Length > 0 && !pathB.StartsWith("/") && !pathB.StartsWith("\\"))
                sepStr = sep == PathSeparator.Slash ? "/" : "\\";
            else if (pathA.Length > 0 && (pathA.EndsWith("/") || pathA.EndsWith("\\")))
                while (pathB.Length > 0 && (pathB.StartsWith("/") || pathB.StartsWith("\\")))
                    pathB = Strings.Substring_ext(pathB, 1, 0);
            return pathA + sepStr + pathB;
        }

        /// <summary>
        /// Vrátí cestu k zadanému souboru (bez jména souboru).
        /// </summary>
        /// <param name="path">Celá cesta k souboru.</param>
        /// <returns>Cesta k souboru, bez jména souboru.</returns>
        [HasTest("T5")]
        public static string GetPath(string path)
        {
            if (path == null)
                return null;
            if (path == "")
                return "";
            
            string fileName = System.IO.Path.GetFileName(path);
            string path2 = GalviRen.Strings.RemoveSuffix(path, fileName, GalviRen.Case.Insenzitive);
            if (path2.Length > 1 && (path2.EndsWith("/") || path2.EndsWith("\\")) && !path2.EndsWith(":/") && !path2.EndsWith(":\\"))
                path2 = Strings.Substring_ext(path2, 0, -1);
            return path2;
        }

        /// <summary>
        /// Vrátí celý název adresáře.
        /// </summary>
        /// <param name="path">Celá cesta k souboru.</param>
        /// <returns></returns>
        [HasTest("T7, T8")]
        public static string GetDirectoryName(string path)
        {
            if (path == null)
                return null;
            if (path == "")
                return "";

            string lastPart = System.IO.Path.GetFileName(path);
            string res = Strings.RemoveSuffix(path, lastPart, Case.Insenzitive).Replace("/", "\\");
            if (res.Length > 1 && res.EndsWith("\\") && !res.EndsWith(":\\"))
                res = Strings.Substring_ext(res, 0, -1);
            return res;
        }

        /// <summary>
        /// Vrátí příponu souboru (včetně tečky) ze zadané cesty souboru.
        /// </summary>
        /// <param name="path">Cesta k souboru.</param>
        /// <returns>Přípona souboru (včetně tečky).</returns>
        public static string GetExtension(string path)
        {
            return System.IO.Path.GetExtension(path);
        }

        public static string GetFileNameWithoutExtension(string path)
        {
            return System.IO.Path.GetFileNameWithoutExtension(path);
        }

        public static string GetFileName(string path)
        {
            return System.IO.Path.GetFileName(path);
        }
 	}
}
