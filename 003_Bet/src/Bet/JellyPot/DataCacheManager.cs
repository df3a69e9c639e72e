/*
 * Gives request code read and write access to one shared DataCacheObject stored in CacheManager
 * under Ca.DataCache, which holds collections, tree collections, variables, root variables and
 * signs. A read returns null when there is no HTTP context, when the current request has turned
 * caching off through HttpContext.Items, or when no cache object exists yet. Writes go through
 * EnsureCacheObject, which creates and stores the object on first use, and they do not consult the
 * disable flag. ClearCache drops the whole object, so the next write starts a new, empty one.
 */
using System.Collections.Generic;
using System.Web;

using Bet.AppBase;
using GalviRen;

namespace Bet.JellyPot
{
    public static class DataCacheManager
    {
        /// <summary>
        /// Static, so one lock guards creation of the cache object across all requests and threads.
        /// </summary>
        private static object lockMain = new object();

        private static bool IsCacheDisabled()
        {
            // Outside a web request there is no per-request flag to read, so caching counts as off
            // and every read returns null.
            if (HttpContext.Current == null)
            {
                return true;
            }

            bool bb = Conv.ToBool(HttpContext.Current.Items[Cx.DisableCxCaching]);
            return bb;
        }

        private static DataCacheObject GetCacheObject()
        {
            return (DataCacheObject)CacheManager.Get(Ca.DataCache);
        }

        /// <summary>
        /// Double-checked creation. The unlocked read handles the common case cheaply. The second
        /// read inside the lock stops two threads that both saw null from each creating and saving
        /// a separate object, which would lose the entries written to the replaced one.
        /// </summary>
        private static DataCacheObject EnsureCacheObject()
        {
            DataCacheObject ch = (DataCacheObject)CacheManager.Get(Ca.DataCache);
            if (ch != null)
            {
                return ch;
            }

            lock (lockMain)
            {
                ch = (DataCacheObject)CacheManager.Get(Ca.DataCache);
                if (ch == null)
                {
                    ch = new DataCacheObject();
                    CacheManager.SaveSliding(Ca.DataCache, ch, Glob.CacheDuration);
                }
            }

            return ch;
        }

        public static Collection GetCollection(Language lang, string name)
        {
            if (IsCacheDisabled())
            {
                return null;
            }

            // Unlike the save methods, reads never create the cache object; a missing one simply
            // yields null.
            DataCacheObject ch = GetCacheObject();
            if (ch == null)
            {
                return null;
            }
            Collection c = ch.GetCollection(lang, name);
            return c;
        }

        public static Collection GetTreeCollection(Language lang, string name)
        {
            if (IsCacheDisabled())
            {
                return null;
            }

            DataCacheObject ch = GetCacheObject();
            if (ch == null)
            {
                return null;
            }
            Collection c = ch.GetTreeCollection(lang, name);
            return c;
        }

        public static Variable GetVariable(int id)
        {
            if (IsCacheDisabled())
            {
                return null;
            }

            DataCacheObject ch = GetCacheObject();
            if (ch == null)
            {
                return null;
            }
            Variable v = ch.GetVariable(id);
            return v;
        }

        public static Variable GetRootVariable(string name)
        {
            if (IsCacheDisabled())
            {
                return null;
            }

            DataCacheObject ch = GetCacheObject();
            if (ch == null)
            {
                return null;
            }
            Variable v = ch.GetRootVariable(name);
            return v;
        }

        internal static void SaveCollection(Language lang, Collection c)
        {
            DataCacheObject ch = EnsureCacheObject();
            ch.SaveCollection(lang, c);
        }

        internal static void SaveTreeCollection(Language lang, Collection c)
        {
            DataCacheObject ch = EnsureCacheObject();
            ch.SaveTreeCollection(lang, c);
        }

        internal static void SaveVariable(Variable v)
        {
            DataCacheObject ch = EnsureCacheObject();
            ch.SaveVariable(v);
        }

        internal static void SaveRootVariable(Variable v)
        {
            DataCacheObject ch = EnsureCacheObject();
            ch.SaveRootVariable(v);
        }

        /// <summary>
        /// Removes the entry rather than emptying it; the next Save call builds a fresh
        /// DataCacheObject through EnsureCacheObject.
        /// </summary>
        internal static void ClearCache()
        {
            CacheManager.Remove(Ca.DataCache);
        }

        public static void SaveSign(string name, string value)
        {
            DataCacheObject ch = EnsureCacheObject();
            ch.SaveSign(name, value);
        }

        public static string GetSign(string name)
        {
            if (IsCacheDisabled())
            {
                return null;
            }

            DataCacheObject ch = GetCacheObject();
            if (ch == null)
            {
                return null;
            }
            string s = ch.GetSign(name);
            return s;
        }
    }
}
