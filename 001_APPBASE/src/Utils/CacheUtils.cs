/*
 * Lists or removes entries of an ASP.NET cache, optionally only those whose keys match a regular
 * expression. The overloads without a Cache argument use the cache of HttpContext.Current, so they
 * need a current request context. Removal works from a snapshot of the matching entries.
 */
using System.Collections;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;

namespace Bet.AppBase
{
    public static class CacheUtils
    {
        #region Purge - metody pro čištění cache
        public static void ClearCache()
        {
            ClearCache(HttpContext.Current.Cache, null);
        }

        public static void ClearCache(Cache c)
        {
            ClearCache(c, null);
        }

        public static void ClearCache(Regex re)
        {
            ClearCache(HttpContext.Current.Cache, re);
        }

        public static void ClearCache(Cache c, Regex re)
        {
            // Matching entries are first copied into a Hashtable, so removal happens only after
            // the cache enumeration has finished.
            foreach (object key in GetCacheContent(c, re).Keys)
            {
                c.Remove(key.ToString());
            }
        } 
        #endregion
        #region GetCacheContent - metody pro ziskani obsahu cache
        public static Hashtable GetCacheContent()
        {
            return GetCacheContent(HttpContext.Current.Cache, null);
        }

        public static Hashtable GetCacheContent(Cache c)
        {
            return GetCacheContent(c, null);
        }

        public static Hashtable GetCacheContent(Regex re)
        {
            return GetCacheContent(HttpContext.Current.Cache, re);
        }

        public static Hashtable GetCacheContent(Cache c, Regex re)
        {
            Hashtable h = new Hashtable();
            IDictionaryEnumerator ie = c.GetEnumerator();
            while (ie.MoveNext())
            {
                // IsMatch finds the pattern anywhere in the key unless it is anchored, and a null
                // pattern keeps every entry.
                if (re == null || re.IsMatch((string)ie.Key))
                {
                    h[ie.Key] = ie.Value;
                }
            }
            return h;
        } 
        #endregion
    }
}
