/*
 * Caches collections, tree collections, single variables, root variables and named string signs,
 * using copy-on-write. Each kind has a mutable dictionary (h prefix), changed only under a lock,
 * and a snapshot (hr prefix) that readers use without locking. Every write builds a fresh copy of
 * the changed dictionary and then swaps the snapshot reference, so a published snapshot is never
 * modified. Save methods test the snapshot first, then recheck the mutable dictionary under the
 * lock to drop duplicates. Variable ids resolve through the var list, whose entries record which
 * store holds each variable.
 */
using System;
using System.Collections.Generic;
using System.Web;
using GalviRen;

namespace Bet.JellyPot
{
    public class DataCacheObject
    {
        /// <summary>
        /// Marks an id whose Variable is stored directly in hVars/hrVars rather than inside a
        /// collection.
        /// </summary>
        public class VarListVarItem:IVarListItem
        {            
            public DateTime lastAccess { get; set; }
            
            public VarListVarItem()
            {
                lastAccess = DateTime.Now;
            }
        }

        /// <summary>
        /// Marks an id that belongs to a cached collection; colCacheName is the key into
        /// hCols/hrCols used to fetch the item from that collection.
        /// </summary>
        public class VarListColItem : IVarListItem
        {
            public string colCacheName { get; private set; }
            public DateTime lastAccess { get; set; }

            public VarListColItem(string colCacheName)
            {
                this.colCacheName = colCacheName;
                lastAccess = DateTime.Now;
            }
        }

        /// <summary>
        /// Same as VarListColItem, but the key points into hTreeCols/hrTreeCols.
        /// </summary>
        public class VarListTreeColItem : IVarListItem
        {
            public string colCacheName { get; private set; }
            public DateTime lastAccess { get; set; }

            public VarListTreeColItem(string colCacheName)
            {
                this.colCacheName = colCacheName;
                lastAccess = DateTime.Now;
            }
        }

        /// <summary>
        /// Lets one dictionary hold all three entry kinds; GetVariable tells them apart by runtime
        /// type.
        /// </summary>
        private interface IVarListItem
        {
            DateTime lastAccess { get; set; }
        }

        /// <summary>
        /// Wraps a cached Collection with its last save or read time; used for both plain and tree
        /// collections.
        /// </summary>
        public class ColListItem
        {
            public Collection col { get; private set; }
            public DateTime lastAccess { get; set; }

            public ColListItem(Collection col)
            {
                this.col = col;
                lastAccess = DateTime.Now;
            }
        }

        public class RootVarListItem
        {
            public Variable v { get; private set; }
            public DateTime lastAccess { get; set; }

            public RootVarListItem(Variable v)
            {
                this.v = v;
                lastAccess = DateTime.Now;
            }
        }

        //auto, var
        private Dictionary<int, Variable> hVars = null;
        private Dictionary<string, ColListItem> hCols = null;
        private Dictionary<string, ColListItem> hTreeCols = null;
        /// <summary>
        /// Maps each known variable id to where it lives; collections, tree collections and
        /// standalone variables all write here.
        /// </summary>
        private Dictionary<int, IVarListItem> hVarList = null;
        private Dictionary<string, RootVarListItem> hRootVarList = null;
        private Dictionary<string, string> hSigns = null;

        //read-only
        private Dictionary<int, Variable> hrVars = null;
        private Dictionary<string, ColListItem> hrCols = null;
        private Dictionary<string, ColListItem> hrTreeCols = null;
        /// <summary>
        /// The snapshot copies share item objects with the mutable dictionaries, so setting
        /// lastAccess through a snapshot also changes the entry writers see.
        /// </summary>
        private Dictionary<int, IVarListItem> hrVarList = null;
        private Dictionary<string, RootVarListItem> hrRootVarList = null;
        private Dictionary<string, string> hrSigns = null;

        /// <summary>
        /// wLock guards the variable, collection, tree collection and var list maps together, since
        /// saving a collection updates both its map and the var list; root variables and signs have
        /// their own locks.
        /// </summary>
        private object wLock = new object();
        private object wRootLock = new object();
        private object wSignLock = new object();

        internal DataCacheObject()
        {
            hVars = new Dictionary<int, Variable>();
            hVarList = new Dictionary<int, IVarListItem>();
            hRootVarList = new Dictionary<string, RootVarListItem>();

            hCols = new Dictionary<string, ColListItem>();
            hTreeCols = new Dictionary<string, ColListItem>();
            hSigns = new Dictionary<string, string>();

            hrVars = new Dictionary<int, Variable>();
            hrVarList = new Dictionary<int, IVarListItem>();
            hrRootVarList = new Dictionary<string, RootVarListItem>();

            hrCols = new Dictionary<string, ColListItem>();
            hrTreeCols = new Dictionary<string, ColListItem>();
            hrSigns = new Dictionary<string, string>();

        }

        /// <summary>
        /// Joins the language name and collection name with two dots, e.g. "en" and "cities" give
        /// "en..cities", so equal names in different languages stay separate.
        /// </summary>
        private string ColCacheName(Language lang, string name)
        {
            return lang.name + ".." + name;
        }

        /// <summary>
        /// Reads only the snapshot, without locking; returns null when the collection was not saved
        /// for this language.
        /// </summary>
        internal Collection GetCollection(Language lang, string colName)
        {            
            string cacheName = ColCacheName(lang, colName);
            if (!hrCols.ContainsKey(cacheName))
                return null;
            hrCols[cacheName].lastAccess = DateTime.Now;
            return hrCols[cacheName].col;
        }

        internal Collection GetTreeCollection(Language lang, string colName)
        {
            string cacheName = ColCacheName(lang, colName);
            if (!hrTreeCols.ContainsKey(cacheName))
                return null;
            hrTreeCols[cacheName].lastAccess = DateTime.Now;
            return hrTreeCols[cacheName].col;
        }

        /// <summary>
        /// Follows the id's snapshot entry to its owning store. If that store no longer holds the
        /// owner, the id is dropped from the mutable var list and a new snapshot is published, so
        /// later calls return null at the first check.
        /// </summary>
        internal Variable GetVariable(int id)
        {
            if (!hrVarList.ContainsKey(id))
                return null;
            
            IVarListItem vli = hrVarList[id];
            vli.lastAccess = DateTime.Now;
            if(vli is VarListColItem)
            {
                VarListColItem vlci = (VarListColItem)vli;
                // The Variable is taken from the collection through GetById; the var list stores
                // only its location.
                if (hrCols.ContainsKey(vlci.colCacheName))
                    return hrCols[vlci.colCacheName].col.GetById(id);
                lock (wLock)
                {
                        hVarList.Remove(id);//unavaliable
                        Dictionary<int, IVarListItem> nHVarList = new Dictionary<int, IVarListItem>(hVarList);
                        hrVarList = nHVarList;
                }
                return null;
            }

            if (vli is VarListTreeColItem)
            {
                VarListTreeColItem vlci = (VarListTreeColItem)vli;
                if (hrTreeCols.ContainsKey(vlci.colCacheName))
                    return hrTreeCols[vlci.colCacheName].col.GetById(id);
                lock (wLock)
                {
                        hVarList.Remove(id);//unavaliable
                        Dictionary<int, IVarListItem> nHVarList = new Dictionary<int, IVarListItem>(hVarList);
                        hrVarList = nHVarList;
                }
                return null;
            }


            if (vli is VarListVarItem)
            {
                if (hrVars.ContainsKey(id))
                    return hrVars[id];
                lock (wLock)
                {
                        hVarList.Remove(id);//unavaliable
                        Dictionary<int, IVarListItem> nHVarList = new Dictionary<int, IVarListItem>(hVarList);
                        hrVarList = nHVarList;
                }
                return null;
            }

            // Reached only for an entry of another IVarListItem type; the save methods here create
            // only the three handled kinds.
            throw new WrongImplementationException("Ex 80");
        }

        internal Variable GetRootVariable(string name)
        {
            if (!hrRootVarList.ContainsKey(name))
                return null;
            hrRootVarList[name].lastAccess = DateTime.Now;
            return hrRootVarList[name].v;
        }

        /// <summary>
        /// Unlike the other getters it records no access time, since signs are stored as plain
        /// strings.
        /// </summary>
        public string GetSign(string name)
        {
            if (!hrSigns.ContainsKey(name))
                return null;
            return hrSigns[name];
        }

        /// <summary>
        /// Skips a collection already cached under the same language and name, even if col is a
        /// different instance. Every item id is pointed at this collection, replacing any earlier
        /// entry for that id; both snapshots are swapped only after both copies are built.
        /// </summary>
        internal void SaveCollection(Language lang, Collection col)
        {
            string cacheName = ColCacheName(lang, col.colName);
            if (hrCols.ContainsKey(cacheName))
                return; //it is already saved in read-only buffer

            lock (wLock)
            {
                if (hCols.ContainsKey(cacheName))
                    return;

                hCols[cacheName] = new ColListItem(col);
                foreach (int id in col.itemsIds)
                    hVarList[id] = new VarListColItem(cacheName);
                Dictionary<string, ColListItem> nHCols = new Dictionary<string, ColListItem>(hCols);
                Dictionary<int, IVarListItem> nHVarList = new Dictionary<int, IVarListItem>(hVarList);

                hrCols = nHCols;
                hrVarList = nHVarList;
            }
        }

        internal void SaveTreeCollection(Language lang, Collection col)
        {
            string cacheName = ColCacheName(lang, col.colName);
            if (hrTreeCols.ContainsKey(cacheName))
                return; //it is already saved in read-only buffer

            lock (wLock)
            {
                if (hTreeCols.ContainsKey(cacheName))
                    return;

                hTreeCols[cacheName] = new ColListItem(col);
                // Ids already known keep their current entry and only get a fresh access time, so
                // an id that is also in a plain collection or stored as a standalone variable
                // keeps resolving there.
                foreach (int id in col.itemsIds)
                    if (hVarList.ContainsKey(id))
                        hVarList[id].lastAccess = DateTime.Now;
                    else
                        hVarList[id] = new VarListTreeColItem(cacheName);
                Dictionary<string, ColListItem> nHTreeCols = new Dictionary<string, ColListItem>(hTreeCols);
                Dictionary<int, IVarListItem> nHVarList = new Dictionary<int, IVarListItem>(hVarList);

                hrTreeCols = nHTreeCols;
                hrVarList = nHVarList;
            }
        }

        /// <summary>
        /// The duplicate check uses the var list, so an id that is already part of a cached
        /// collection is not stored again as a standalone variable.
        /// </summary>
        internal void SaveVariable(Variable v)
        {
            if (hrVarList.ContainsKey(v.id))
                return; //it si already saved in read-only buffer

            lock (wLock)
            {
                if (hVarList.ContainsKey(v.id))
                    return;
                hVars[v.id] = v;
                hVarList[v.id] = new VarListVarItem();

                Dictionary<int, Variable> nHVars = new Dictionary<int, Variable>(hVars);
                Dictionary<int, IVarListItem> nHVarList = new Dictionary<int, IVarListItem>(hVarList);

                hrVars = nHVars;
                hrVarList = nHVarList;
            }
        }

        /// <summary>
        /// A second variable with the same name is ignored; the first one saved stays cached.
        /// </summary>
        internal void SaveRootVariable(Variable v)
        {
            if (hrRootVarList.ContainsKey(v.name))
                return; //it is already saved in read-only buffer

            lock (wRootLock)
            {                
                if (hRootVarList.ContainsKey(v.name))
                    return; //it already exists in buffer

                hRootVarList[v.name] = new RootVarListItem(v);
                Dictionary<string, RootVarListItem> nHRootVarList = new Dictionary<string, RootVarListItem>(hRootVarList);
                    
                hrRootVarList = nHRootVarList;
            }
        }

        /// <summary>
        /// Unlike the other save methods, an existing name is overwritten with the new value, and
        /// there is no snapshot check first.
        /// </summary>
        internal void SaveSign(string name, string value)
        {
            lock(wSignLock)
            {
                hSigns[name] = value;
                Dictionary<string, string> nHSigns = new Dictionary<string, string>(hSigns);

                hrSigns = nHSigns;
            }
        }
    }
}
