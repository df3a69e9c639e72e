/*
 * Keeps runtime settings read once from RuntimeConfig, the connection string and the run mode, in
 * one object stored in CacheManager under Ca.RuntimeCache. The same object also holds a lazily
 * built table of secure paths. Get creates the object on first use with double-checked locking.
 * The static secure-path helpers call Get and then EnsureSecurePaths, so the table is loaded on
 * the first lookup rather than at construction.
 */
using System.Collections.Generic;
using GalviRen;
using Bet.AppBase;

namespace Bet.JellyPot
{
    internal class RuntimeCacheObject
    {
        private static object lockMain = new object();
        private static object lockSecurePaths = new object();

        private Dictionary<string, SecurePathInfo> hSecPaths;

        internal string connString { get; private set; }
        internal RunMode runMode { get; private set; }

        internal static RuntimeCacheObject Get()
        {
            RuntimeCacheObject ch = (RuntimeCacheObject)CacheManager.Get(Ca.RuntimeCache);
            if (ch != null)
            {
                return ch;
            }

            // The second read inside the lock keeps two threads from each creating and saving an
            // object.
            lock (lockMain)
            {
                ch = (RuntimeCacheObject)CacheManager.Get(Ca.RuntimeCache);
                if (ch == null)
                {
                    ch = new RuntimeCacheObject();
                    CacheManager.SaveSliding(Ca.RuntimeCache, ch, Glob.CacheDuration);
                }
            }

            return ch;
        }

        internal static SecurePathInfo GetSecurePath(string name)
        {
            // Returns early, because a Dictionary key cannot be null.
            if (name == null)
            {
                return null;
            }

            RuntimeCacheObject ch = Get();
            ch.EnsureSecurePaths();

            // Unknown names also return null rather than throwing.
            if (!ch.hSecPaths.ContainsKey(name)) return null;

            return ch.hSecPaths[name];
        }

        internal static SecurePathInfo[] GetSecurePaths()
        {
            RuntimeCacheObject ch = Get();

            ch.EnsureSecurePaths();

            // Values are copied into a new array, so callers cannot change the cached table.
            List<SecurePathInfo> list = new List<SecurePathInfo>();
            foreach (string key in ch.hSecPaths.Keys)
            {
                list.Add(ch.hSecPaths[key]);
            }

            return list.ToArray();
        }

        internal RuntimeCacheObject()
        {
            connString = RuntimeConfig.Current.GetNodeValue("/Settings/Database/@connString");

            this.runMode = RunMode.Release;
            string sRunMode = RuntimeConfig.Current.GetNodeValue("/Settings/RunMode/@mode");
            // RunMode stays Release unless the configured mode matches "debug" ignoring case.
            if (Strings.Compare(sRunMode, "debug", Case.Insenzitive))
            {
                this.runMode = RunMode.Debug;
            }
        }

        private void EnsureSecurePaths()
        {
            if (this.hSecPaths != null) return;
            lock (lockSecurePaths)
            {
                if (this.hSecPaths != null) return;
                // The table is filled in a local dictionary and assigned only when complete, so a
                // thread passing the unlocked check never sees a half-filled one. A repeated name
                // keeps its last entry.
                SecurePathInfo[] sPaths = SecurePathInfo.GetAllSecurePathsForCache();
                Dictionary<string, SecurePathInfo> paths = new Dictionary<string, SecurePathInfo>();
                foreach (SecurePathInfo i in sPaths)
                {
                    paths[i.name] = i;
                }
                this.hSecPaths = paths;
            }
        }
    }
}
