/*
 * Converts app-relative page paths to their slug form and back, using mappings read from the
 * PageSlugs node of the page map configuration. ReadSlugsInfo keeps one SlugsInfo in the cache
 * with a 15-minute sliding expiry and rebuilds it when it is missing. RewriteToSlugs walks a path
 * part by part and swaps each part whose accumulated original path has a slug. RewriteToOriginal
 * walks a slugged path and swaps each accumulated prefix that is a known slug path back to its
 * page path. Both return the input unchanged when no slugs are configured.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Web;
using Bet.AppBase;
using GalviRen;
using System.Security.Cryptography;
using System.Web.UI;
using System.Web.UI.HtmlControls;


namespace Bet.JellyPot
{
public static class PageSlugUtils
{

    public static string RewriteToSlugs(string pageUrl)
    {
        SlugsInfo sInfo = ReadSlugsInfo();
        return RewriteToSlugs(sInfo, pageUrl);

    }

    [HasTest("T1")]
    private static string RewriteToSlugs(SlugsInfo sInfo, string href)
        // pagePath žádá a vrací pouze část za root adresářem
        // např /Lang-cs/Hub1.aspx
    {


        if (sInfo.isEmpty) return href;

        string extension = Path.GetExtension(href);     // pokud neexistuje extension "" , obsahuje tečku
        string[] oriPageParts = Strings.Split_ext(Strings.RemoveSuffix(href, extension), "/");   // rozděl stránku per parts

        // normalizuj každou část, krom první

        string[] newParts = new string[oriPageParts.Length];

        string testPath = "";
        string newUrl;

        // The loop starts at 1, so part 0 is never looked up and newParts[0] stays null; with
        // parts "", "Lang-cs", "Hub1" the lookups are "/Lang-cs" and then "/Lang-cs/Hub1.aspx".
        for (int i = 1; i < oriPageParts.Length; i++)
        {

            // testPath is built from original parts only, so every lookup key is an original path
            // even after earlier parts were replaced.
            testPath += "/" + oriPageParts[i];

            // The extension is added back only for the last part, because slug keys are whole page
            // paths with their extension while folder prefixes have none.
            if (i == oriPageParts.Length - 1) testPath += extension;

            string newPart = sInfo.GetSlug(testPath);

            // A part with no slug keeps its original text.
            if (Strings.IsNullOrEmpty(newPart)) newPart = oriPageParts[i];

            newParts[i] = newPart;

        }

        // The extension is appended once after joining, so the slug "my-slug" for
        // "/Lang-cs/Hub1.aspx" gives "/Lang-cs/my-slug.aspx".
        newUrl = Strings.Join("/", newParts) + extension;

        return newUrl;

    }



    public static string RewriteToOriginal(string href)
        // žádá a vrací pouze část za root adresářem
        // např /Lang-cs/Hub1.aspx
    {
        SlugsInfo sInfo = ReadSlugsInfo();
        return RewriteToOriginal(sInfo, href);

    }


    [HasTest("T2")]
    private static string RewriteToOriginal(SlugsInfo sInfo, string href)
    {

        if (sInfo.isEmpty) return href;


        string[] pageParts = Strings.Split_ext(href, "/");

        string oriUrl="";

        // Once a prefix matches a slug path it is replaced by the page path, and later parts are
        // appended to that original prefix, which matches how Create built the pages keys;
        // "/Lang-cs/my-slug.aspx" finds nothing at "/Lang-cs" and then maps to
        // "/Lang-cs/Hub1.aspx".
        for ( int i=1; i<pageParts.Length; i++)
        {
            
            oriUrl += "/" + pageParts[i];

            string testUrl = sInfo.GetPageBySlug(oriUrl);

            if (!Strings.IsNullOrEmpty(testUrl))  oriUrl = testUrl;

        }

        return oriUrl;
    }




    //-----------------
    // private
    //-----------------


    private static SlugsInfo ReadSlugsInfo()
    {
        // On a miss the set is rebuilt from the configuration, so configuration changes reach
        // lookups only once the cached entry is gone.
        SlugsInfo sInfo = (SlugsInfo)CacheManager.Get(Ca.PageSlugs);

        if (sInfo == null)
        {
            sInfo = SlugsInfo.Create();
            CacheManager.SaveSliding(Ca.PageSlugs, sInfo, TimeSpan.FromMinutes(15));
        }

        return sInfo;
    }


    private class SlugsInfo
    {
        /// <summary>
        /// Keyed by the original page path with its extension and without the app prefix; the value
        /// is the slug text for the last part.
        /// </summary>
        private Dictionary<string, string> slugs;
        /// <summary>
        /// Keyed by the slugged path; the value is the original page path, the reverse of slugs.
        /// </summary>
        private Dictionary<string, string> pages;


        /// <summary>
        /// Only slugs is counted; Create fills both dictionaries together.
        /// </summary>
        public bool isEmpty { get { return slugs.Count == 0;} }


        /// <summary>
        /// Returns null when absent, which the rewrite methods treat as no mapping.
        /// </summary>
        public string GetSlug(string href)
        {
            string slug = slugs.ContainsKey(href) ? slugs[href] : null;
            return slug;

        }

        public string GetPageBySlug(string slug)
        {

            string page = pages.ContainsKey(slug) ? pages[slug] : null;
            return page;

        }


        /// <summary>
        /// Ordinal case-insensitive keys make lookups ignore the letter case of incoming URLs.
        /// </summary>
        private SlugsInfo()
        {
            pages = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            slugs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }





        #region Create

        public static SlugsInfo Create()
        {

            // A missing node casts to null and yields an empty SlugsInfo through the overload
            // below.
            XmlElement xA = (XmlElement)PageMapConfig.Current.GetNode("/PageSlugs");

            return Create(xA);


        }


        /// <summary>
        /// Expects PageSlugs to contain Language elements with a lang attribute, each holding
        /// elements with href and slug attributes; text and comment nodes are skipped at both
        /// levels, and inner element names are not checked.
        /// </summary>
        public static SlugsInfo Create(XmlElement xA)
        {

            // vytvoř hashtable obsahující aliasy pro stránky v každé jazykové verzi (languages), kterou znáš

            SlugsInfo sInfo = new SlugsInfo();

            if (xA != null)
            {

                foreach (XmlNode n in xA.ChildNodes)
                {

                    if (n is XmlElement)
                    {

                        XmlElement xL = (XmlElement)n;

                        // Any other element directly under PageSlugs aborts the whole build.
                        if (xL.Name != "Language") throw new Exception("Ex 45");

                        Language lang = new Language(XmlUtils.Attribute(xL, "lang"));

                        foreach (XmlNode n2 in xL.ChildNodes)
                        {

                            if (n2 is XmlElement)
                            {

                                string href = XmlUtils.Attribute(n2, "href");
                                string slug = XmlUtils.Attribute(n2, "slug");

                                // The href is prefixed with the app path and translated into the
                                // element's language, so keys are per-language paths.
                                Url urlOri = new Url(Glob.AppPath + href);
                                urlOri = urlOri.GetTranslation(lang);



                                // A later entry for the same path replaces the earlier slug.
                                sInfo.slugs[urlOri.pathWithoutApp] = slug;




                                // The extension comes from href and is stripped from the
                                // translated path before splitting.
                                string extension = Path.GetExtension(href);     // pokud neexistuje extension "" , obsahuje tečku
                                string[] oriPageParts = Strings.Split_ext(Strings.RemoveSuffix(urlOri.pathWithoutApp, extension), "/");   // rozděl stránku per parts

                                // Only the last part takes the slug, so the reverse key keeps the
                                // original folder part.
                                oriPageParts[oriPageParts.Length - 1] = slug;

                                string pathSlug = Strings.Join("/", oriPageParts) + extension;

                                sInfo.pages[pathSlug] = urlOri.pathWithoutApp;


                            }

                        }

                    }

                }


            }

            return sInfo;

        }
        #endregion 




    }

}


}
