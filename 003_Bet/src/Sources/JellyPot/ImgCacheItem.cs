/*
 * Wraps an Img XML element from the variable document and keeps the wrapper in a cache, keyed by
 * the element's numeric id. Both factory methods go through CreateInternal. It writes a generated
 * id into the element when its id attribute is empty, then stores the new item in the cache. Get
 * checks the cache first and, on a miss, searches the document from VarDbUtils.GetVarXDoc and
 * caches what it finds. Ids are encoded with VarIdUtils before they are written to or matched
 * against the id attribute.
 */
using System;
using System.Collections.Generic;
using GalviRen;
using System.Xml;
using Bet.AppBase;
using System.Web.Caching;

namespace Bet.JellyPot
{
    internal class ImgCacheItem
    {
        #region delegates

        /// <summary>
        /// Lets a caller supply its own check for whether a candidate id is taken, in place of the
        /// XPath search of the owning document.
        /// </summary>
        protected delegate bool dlgIsElementExist(int i);

        #endregion

        #region properties

        protected internal XmlElement imgElement { get; protected set; }

        /// <summary>
        /// Decodes the id attribute each time it is read, passing -1 to ToInt as its fallback.
        /// </summary>
        internal int imgId
        {
            get
            {
                return VarIdUtils.DecodeInt(imgElement.Attribute("id")).ToInt(-1);
            }
        }

        protected DateTime createTime { get; set; }

        /// <summary>
        /// True for items built through CreateNew and false for items loaded through
        /// CreateFromDbElement.
        /// </summary>
        internal bool flyData { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// Protected, so instances come from CreateInternal, which also puts each one in the cache.
        /// </summary>
        protected ImgCacheItem(XmlElement el, bool flyData)
        {
            if (el == null)
            {
                throw new ArgumentNullException("el");
            }

            imgElement = el;
            createTime = DateTime.Now;
            this.flyData = flyData;
        }

        #endregion

        #region overall methods

        internal static ImgCacheItem CreateNew(XmlElement el, int preferredId)
        {
            return CreateInternal(el, preferredId, true);
        }

        internal static ImgCacheItem CreateFromDbElement(XmlElement el)
        {
            return CreateInternal(el, 0, false);
        }

        protected static ImgCacheItem CreateInternal(XmlElement el, int preferredID, bool flyData)
        {
            if (el == null)
            {
                throw new ArgumentNullException("el");
            }

            // A wrong element name gives null rather than an exception, so callers must check the
            // result.
            if (el.Name != "Img")
            {
                return null;
            }


            // An existing id is kept as it is; only an empty one gets a generated, encoded id.
            if (el.Attribute("id").Equals(""))
            {
                int id = GenerateUniqueImgID(el, preferredID, null, null);
                el.SetAttribute("id", VarIdUtils.CodeInt(id));
            }

            ImgCacheItem ret = new ImgCacheItem(el, flyData);

            ret.SaveToCache();

            return ret;
        }

        /// <summary>
        /// The preferred id wins only if it is positive, passes IsValidInt, is not cached for an
        /// image with a different originalName (compared ignoring case) and is not already in the
        /// document. For example, if preferred id 5 is cached with "a.jpg" and xEl has "A.JPG", 5
        /// survives to the document check. Otherwise random ids are drawn until one is neither
        /// cached nor present.
        /// </summary>
        [HasTest("T1")]
        protected static int GenerateUniqueImgID(XmlElement xEl, int preferredID, VarIdUtils.IIdGenerator rand,
            dlgIsElementExist isElementExistsMethod)
        {
            ImgCacheItem item = null;

            bool alreadyExists = false;

            if (preferredID > 0)
            {
                preferredID = VarIdUtils.IsValidInt(preferredID) ? preferredID : 0;
            }

            if (preferredID > 0)
            {
                item = GetFromCache(preferredID);

                // A cached item with another originalName means this id already belongs to a
                // different image.
                if (item != null && !Strings.Compare(xEl.Attribute("originalName"), item.imgElement.Attribute("originalName"), Case.Insenzitive))
                {
                    preferredID = 0;
                }
            }

            if (preferredID > 0)
            {
                if (isElementExistsMethod == null)
                {
                    alreadyExists = IsImgElementExists(xEl, preferredID);
                }
                else
                {
                    alreadyExists = isElementExistsMethod(preferredID);
                }

                if (!alreadyExists)
                {
                    return preferredID;
                }
            }

            if (rand == null)
            {
                rand = new VarIdUtils.IdGenerator();
            }

            int cnt = 0;
            int id = 0;

            do
            {
                // The counter allows 1000 draws; the 1001st pass throws instead of looping
                // forever.
                if (++cnt > 1000)
                {
                    throw new CmsException("Chyba v generovani id soubor, ex. 54");
                }

                id = rand.Next();

                if (GetFromCache(id) != null)
                {
                    // Setting id to zero rejects the candidate and keeps the loop going.
                    id = 0;
                }

                if (id > 0)
                {
                    if (isElementExistsMethod == null)
                    {
                        alreadyExists = IsImgElementExists(xEl, id);
                    }
                    else
                    {
                        alreadyExists = isElementExistsMethod(id);
                    }

                    if (alreadyExists)
                    {
                        id = 0;
                    }
                }

            } while (id == 0);

            return id;
        }

        private static bool IsImgElementExists(XmlElement xEl, int imgID)
        {
            // The search starts at the document root, so a match anywhere under Variables counts
            // as taken.
            XmlNode node = xEl.OwnerDocument.DocumentElement.SelectSingleNode(
                    "/JellyPotData/Variables//Img[@id=\"" + VarIdUtils.CodeInt(imgID) + "\"]");

            return node != null;
        }


        #endregion

        #region work methods

        /// <summary>
        /// Non-positive ids return null without any lookup; an id found in neither the cache nor
        /// the document also gives null.
        /// </summary>
        internal static ImgCacheItem Get(int imgID)
        {
            if (imgID <= 0)
            {
                return null;
            }

            ImgCacheItem ici = GetFromCache(imgID);

            if (ici == null)
            {
                XmlDocument xDoc = VarDbUtils.GetVarXDoc();
                XmlElement xEl = (XmlElement)xDoc.DocumentElement.SelectSingleNode(
                    string.Format("/JellyPotData/Variables//Img[@id=\"{0}\"]",
                        VarIdUtils.CodeInt(imgID)));

                if (xEl != null)
                {
                    ici = CreateFromDbElement(xEl);
                }
            }

            return ici;
        }

        /// <summary>
        /// Only the first Size element whose name matches sizeName (ignoring case) is removed, and
        /// the new element is appended last.
        /// </summary>
        internal void AddSize(XmlElement sizeEl, string sizeName)
        {
            if (!sizeEl.Name.Equals("Size"))
            {
                throw new CmsArgumentException("Lze pridat pouze element Size.");
            }

            XmlNodeList nl = imgElement.SelectNodes(".//Size");

            foreach (XmlNode n in nl)
            {
                if (n is XmlElement && Strings.Compare(n.Attribute("name"), sizeName, Case.Insenzitive))
                {
                    imgElement.RemoveChild(n);
                    break;
                }
            }

            imgElement.AppendChild(sizeEl);
        }

        #region cache support

        protected void SaveToCache()
        {
            TimeSpan cacheSpan = TimeSpan.FromMinutes(20);

            // Stored under the Ca.ImgCacheItem key with imgId, a 20-minute TimeSpan and
            // NotRemovable priority.
            CacheManager.SaveSliding(Ca.ImgCacheItem, imgId, this, cacheSpan, CacheItemPriority.NotRemovable);
        }

        internal static ImgCacheItem GetFromCache(int imgID)
        {
            // Callers treat a null result as a cache miss.
            return (ImgCacheItem)CacheManager.Get(Ca.ImgCacheItem, imgID);
        }

        internal void RemoveFromCache()
        {
            CacheManager.Remove(Ca.ImgCacheItem, imgId);
        }

        #endregion

        #endregion
    }
}
