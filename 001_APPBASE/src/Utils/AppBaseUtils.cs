/*
 * Finds and calls static methods named by strings of the form prefix:Type.Method. The prefix is
 * looked up among the tag prefixes registered under system.web/pages controls in the web
 * configuration. The matching entry supplies the assembly to load and the namespace that is put in
 * front of the type name. InvokeAssemblyMethod resolves the method, then fits the argument list to
 * its parameter count before invoking it without a target instance.
 */
using System;
using System.Web;
using System.Web.Configuration;
using System.Security.Cryptography;
using System.Resources;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using System.Reflection;
using GalviRen;


namespace Bet.AppBase
{
    /// <summary>
    /// Tato trida slouzi pouze k metodam, ktere nepotrebuji jinou knihovnu nez AppBase, ale budu je jinak
    /// chtit pouzivat...
    /// </summary>
    public class AppBaseUtils
    {
        #region konstruktor
        protected AppBaseUtils() { } 
        #endregion
        #region Public Metody
        #region Metody pro vyvolani statickych metod jinych assembly
        public static MethodInfo GetAssemblyMethodInfo(string methodName)
        {

            // No part may contain '.' or ':', so the type must be given without its namespace,
            // e.g. app:Reports.Build.
            Match m = rgMethodName.Match(methodName);
            if (!m.Success)
            {
                throw new ArgumentException("Jméno metody musí být zadáno ve tvaru: prefix:trida.metoda", "methodName");
            }
            string tagPrefix = m.Groups["prefix"].Value;
            string typeName = m.Groups["typeName"].Value;
            string methodname = m.Groups["method"].Value;

            TagPrefixInfo tpi = GetRegisteredAsembly(tagPrefix);

            if (tpi == null)
            {
                throw new ArgumentException(string.Format("Odkazovaná assembly nebyla nalezena ({0}).", methodName), "methodName");
            }

            Assembly asm = Assembly.Load(tpi.Assembly);

            string fullName = tpi.Namespace + "." + typeName;
            Type t = asm.GetType(fullName);
            if (t == null)
            {
                throw new ArgumentException(string.Format("Požadovaný typ nebyl nalezen ({1}).", methodName, fullName), "methodName");
            }
            // Both public and non-public static methods are searched. Reflection throws
            // AmbiguousMatchException when the name is overloaded.
            MethodInfo mb = t.GetMethod(methodname, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (mb == null)
            {
                throw new ArgumentException(string.Format("Požadovaná metoda {1} nebyla ve třídě {0} nalezena.", fullName, methodname), "methodName");
            }
            return mb;

        }

        public static object InvokeAssemblyMethod(string methodName, params object[] args)
        {
            MethodInfo mi = GetAssemblyMethodInfo(methodName);
            // Missing arguments become null and extra ones are dropped, so a three-parameter
            // method called with (5) receives (5, null, null).
            object[] args2 = new object[mi.GetParameters().Length];
            for (int x = 0; x < args2.Length; x++)
            {
                args2[x] = x < args.Length ? args[x] : null;
            }
            return mi.Invoke(null, args2);
        }
        #endregion
        #endregion
        #region protected metody
        internal static TagPrefixInfo GetRegisteredAsembly(string tagPrefix)
        {
            PagesSection pagesSection = (PagesSection)WebConfigurationManager.GetSection("system.web/pages");
            foreach (TagPrefixInfo tpi in pagesSection.Controls)
            {
                // Prefixes are compared case-insensitively, and the first registered match wins.
                if (Strings.Compare(tpi.TagPrefix, tagPrefix, Case.Insenzitive))
                {
                    return tpi;
                }
            }
            return null;
        }
        #endregion
        #region static
        protected static Regex rgMethodName = new Regex("^(?<prefix>[^\\.:]+):(?<typeName>[^\\.:]+)\\.(?<method>[^\\.:]+)$", RegexOptions.Compiled);
        #endregion
    }
}
