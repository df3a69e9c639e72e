/*
 * Wraps an XML "File" element in an object that is cached under its decoded id. New elements
 * (flyData true) and elements found in the variable database document (flyData false) both go
 * through CreateInternal. CreateInternal gives the element a fresh unique id if its id is empty,
 * then saves the item to the cache. Get looks in the cache first and falls back to searching the
 * database document. Candidate ids are checked against both the cache and the element's owning
 * document.
 */
using Bet.AppBase;
using GalviRen;
using System;
using System.Web.Caching;
using System.Xml;

namespace Bet.JellyPot {

    public class FileCacheItem {
        protected internal System.Xml.XmlElement fileElement { get; protected set; }
        /// <summary>
        /// The id is decoded from the element on every read, so changing the "id" attribute also
        /// changes the key used by SaveToCache and RemoveFromCache.
        /// </summary>
        public int fileId { get { return Conv.ToInt(VarIdUtils.DecodeInt(XmlUtils.Attribute(fileElement, "id")), -1); } }
        protected DateTime createTime { get; set; }
        internal bool flyData { get; private set; }


        protected FileCacheItem(System.Xml.XmlElement el, bool flyData) {
            if (el == null) throw new ArgumentNullException("el");
            fileElement = el;
            createTime = DateTime.Now;
            this.flyData = flyData;
        }


        internal static FileCacheItem CreateNew(System.Xml.XmlElement el, int preferredID) {
            return CreateInternal(el, preferredID, true);
        }

        internal static FileCacheItem CreateFromDbElement(System.Xml.XmlElement el) {
            return CreateInternal(el, 0, false);
        }


        protected delegate bool dlgIsElementExist(int i);

        protected static FileCacheItem CreateInternal(System.Xml.XmlElement el, int preferredID, bool flyData) {
            if (el == null) throw new ArgumentNullException("el");
            // Elements with any other name return null instead of throwing, and nothing is cached
            // for them.
            if (el.Name != "File") return null;

            // An id is generated only when the attribute is empty. An existing id is kept even if
            // another element already uses it.
            if (XmlUtils.Attribute(el, "id").Equals("")) {
                int uniqueID = GenerateUniqueFileID(el, preferredID, null, null);
                el.SetAttribute("id", VarIdUtils.CodeInt(uniqueID));
            }

            var f = new FileCacheItem(el, flyData);
            f.SaveToCache();
            return f;
        }

        
        [HasTest("T1")]
        protected static int GenerateUniqueFileID(System.Xml.XmlElement xEl,  int preferredID, VarIdUtils.IIdGenerator rand, dlgIsElementExist isElementExistsMethod) {
            FileCacheItem cachedEl = null; bool isExists = false;
            if (preferredID > 0) {
                preferredID = VarIdUtils.IsValidInt(preferredID) ? preferredID : 0;
            }
            if (preferredID > 0) {
                cachedEl = GetFromCache(preferredID);
                // A cached item with the same originalName (compared case-insensitively) does not
                // block reuse. For example, if preferred id 7 is cached for "a.png" and xEl is
                // "b.png", a random id is used instead.
                if (cachedEl != null && !Strings.Compare(XmlUtils.Attribute(xEl, "originalName"), XmlUtils.Attribute(cachedEl.fileElement, "originalName"), Case.Insenzitive)) {                    
                    // preferredFileId by sa kolidovalo
                    preferredID = 0;    // vynucene nove id, lebo s tymto preferovanym by nastala kolizia v cache
                }
            }
            if (preferredID > 0) {
                     
                if (isElementExistsMethod == null) {
                    isExists = IsFileElementExists(xEl, preferredID);
                } else {
                    isExists = isElementExistsMethod(preferredID);
                }

                if (!isExists) {
                    return preferredID;
                }
            }

            if (rand == null) rand = new VarIdUtils.IdGenerator();
            int i = 0;
            int val = 0;
            do {
                // Generation gives up with CmsException after 1000 rejected candidates.
                if (++i > 1000) {
                    throw new CmsException("Chyba v generovani id soubor, ex. 54");
                }
                val = rand.Next();
                // Zero marks a rejected candidate, so a cache hit or a generated 0 both cause
                // another try.
                if (GetFromCache(val) != null) val = 0;
                if (val > 0) {
                    if (isElementExistsMethod == null) {
                        isExists = IsFileElementExists(xEl, val);
                    } else {
                        isExists = isElementExistsMethod(val);
                    }

                    if (isExists) {
                        val = 0; 
                    }
                }
            } while (val == 0);

            return val;
        }

        /// <summary>
        /// Overenie, či sa file Element nachadza uz v Pote
        /// </summary>
        private static bool IsFileElementExists(System.Xml.XmlElement xEl, int fileID) {
            // The XPath searches the whole owner document below /JellyPotData/Variables at any
            // depth, wherever xEl itself sits.
            var n = xEl.OwnerDocument.DocumentElement
                     .SelectSingleNode("/JellyPotData/Variables//File[@id=\"" + VarIdUtils.CodeInt(fileID) + "\"]");
            return n != null;
        }

        internal static FileCacheItem Get(int fileID) {
            if (fileID <= 0) return null;
            var f = GetFromCache(fileID);
            if (f == null) {
                // On a cache miss, the lookup uses the database document from VarDbUtils, not any
                // caller's document.
                var doc = JellyPot.VarDbUtils.GetVarXDoc();
                var xEl = (XmlElement)doc.DocumentElement.SelectSingleNode(string.Format("/JellyPotData/Variables//File[@id=\"{0}\"]", VarIdUtils.CodeInt(fileID)));
                if (xEl != null) {
                    // CreateFromDbElement also saves the item to the cache, so the next Get for
                    // this id is served from there.
                    f = CreateFromDbElement(xEl);
                }
            }
            return f;
        }        

        protected void SaveToCache() {
            TimeSpan saveToCacheFor = TimeSpan.FromMinutes(20);
            // With NotRemovable priority, memory pressure does not evict the entry. It leaves only
            // through the 20-minute absolute expiry or RemoveFromCache.
            CacheManager.Save(Ca.FileCacheItem, (long)fileId, this, DateTime.Now  + saveToCacheFor, CacheItemPriority.NotRemovable );            
        }

        internal static FileCacheItem GetFromCache(int fileID) {
            var f = (FileCacheItem) CacheManager.Get(Ca.FileCacheItem, (long) fileID);
            return f;
        }


        internal void RemoveFromCache() {
            // The key comes from the current id attribute, so removal targets the wrong entry if
            // the id changed after saving.
            Bet.AppBase.CacheManager.Remove(Ca.FileCacheItem, (long)fileId);
        }

    }
}
