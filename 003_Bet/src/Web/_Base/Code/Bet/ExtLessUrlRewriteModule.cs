using System;
using GalviRen;
using System.Text.RegularExpressions;
using System.Web;


namespace Bet.JellyPot
{
/// <summary>
/// Implementace IUrlRewriteModule pro web s url bez extension vypadající
/// například takto 
/// Hlavní jazyk:   http://adresa/Stránka-1001
/// Vedlejší jazyk:  http://adresa/Lang-mj_Stránka_mj-1001
/// 
/// Rozdrobená varianta:
/// Hlavní jazyk:   http://adresa/Stránka?r=1001
/// Vedlejší jazyk:  http://adresa/Lang-mj_Stránka_mj?r=1001
/// </summary>
public class ExtLessUrlRewriteModule : UrlRewriteModule
{

    protected override UrlRewriteModule GetCurrentModule()
	{
		return this;
	}


    /// <summary>
    /// Maximální počet proměnných do URL, které je možné do URL zakódovat.
    /// </summary>
    protected virtual int MAX_VARS { get { return 4; } }


    protected static Regex reA = new Regex(
        string.Format(@"^.+-(?<varID>{0})$", VarIdUtils.regexMask), RegexOptions.Compiled );

    protected static Regex reB = new Regex(
        string.Format(@"^(?<varID>{0})$", VarIdUtils.regexMask), RegexOptions.Compiled);




    protected override Url MakeUrl(Language lang, Url siteUrl, Variable[] vars)
    {

        Url url = new Url(siteUrl);



        // Doplň relativní URL tak, aby v kódu šlo s URL zacházet jako s absolutní, ale bez http://serveru a bez prefixu aplikace.
        // to znamená, že na začátku u nás má path VŽDY /
        url.CopyServerPart(Glob.CurrentRequest.originalUrl);


        if (!url.isAbsolutePath)
        {

            Url ciUrl;

            if (Glob.CurrentRequest is BeforeRewriteRequestInfo)
                ciUrl = Glob.CurrentRequest.originalUrl;
            else
                ciUrl = Glob.CurrentRequest.url.GetTranslation(Glob.CurrentRequest.Lang);
            url = url.Absolutize(ciUrl);


        }


        if (url.extension == "")
            url.pathWithoutApp = url.pathWithoutApp + ".aspx";

        // slugy
        string p2 = PageSlugUtils.RewriteToSlugs(url.pathWithoutApp);
        url.pathWithoutApp = p2;



        if (vars != null)
            for (int i = 0; i < vars.Length && i < MAX_VARS; i++)
            {

                Variable v = vars[i];

                if (v != null && v.id != -1)
                {

                    if (i == 0)
                    {
                        string seq = UrlRewriteUtils.GetUrlSequence(lang, v);

                        seq = UrlRewriteUtils.ShortenUrl(seq);


                        if (seq == null)
                        {
                            url.query["r"] = VarIdUtils.CodeInt(v.id);

                        }
                        else if (seq == "")
                        {
                            // je specifikováno, že nemá na konci připojen žádný text, jen samotný redirect var
                            url.pathWithoutApp = url.pathWithoutApp.Replace(url.extension,
                                "/" + VarIdUtils.CodeInt(v.id) + url.extension);
                        }
                        else
                        {
                            // redirect var je na posledním místě
                            string newpath = seq + "-" + VarIdUtils.CodeInt(v.id);
                            url.pathWithoutApp = url.pathWithoutApp.Replace(url.extension,
                                "/" + newpath + url.extension);
                        }

                    }
                    else
                    {
                        string key = String.Format("r{0}", i + 1);

                        url.query[key] = VarIdUtils.CodeInt(v.id);
                    }

                }

            }


        url.pathWithoutApp = Strings.RemoveSuffix(url.pathWithoutApp, ".aspx");

        return url;

    }





    /// <summary>
    /// Z url klienta vypracuje url pro ASP.
    /// </summary>
    /// <param name="urlx"></param>
    /// <returns></returns>
    protected override RewriteInfo ParseUrl(Url urlx)
    {

        Url url = new Url(urlx);


        // url s extension .aspx se trvale přesměruje na url bez extension
        if (Strings.Compare(url.extension, ".aspx", GalviRen.Case.Insenzitive))
        {

            url.pathWithoutApp = Strings.RemoveSuffix(url.pathWithoutApp, ".aspx", GalviRen.Case.Insenzitive);


            HttpContext.Current.Response.RedirectLocation = url.fullUrl;
            HttpContext.Current.Response.StatusCode = (int)System.Net.HttpStatusCode.MovedPermanently;// 301
            HttpContext.Current.Response.End();



        }


        if (url.extension == "")
            url.pathWithoutApp = url.pathWithoutApp + ".aspx";


        RewriteInfo rwInfo = new RewriteInfo(url);

        Variable v = null;                  // Variable uchovávající access název a ID proměnné v URL.
        int varId = -1;                     // ID proměnné z url.
        int lastVarIdIdx = 0;               // pozice posledního neprázdného varID


        Match mA = reA.Match(url.fileNameWithoutExtension);
        if (!mA.Success)
            mA = reB.Match(url.fileNameWithoutExtension);

        if (mA.Groups["varID"].Value != "")
        {
            // id is passed in page url in the place of page name
            rwInfo.args[0] = mA.Groups["varID"].Value;
            varId = VarIdUtils.DecodeInt(mA.Groups["varID"].Value);
            lastVarIdIdx = 1;

        }



        // Uprav main variable. 
        if (varId > -1)
        {

            v = Variable.GetById(varId, NotFoundMode.DefaultGroupForTheGroup);
            rwInfo.variables[0] = v;



        }


        if (lastVarIdIdx == 1)
        {
            // odstraň z cesty poslední část s varID

            Url newUrl = new Url(url);

            string p = Strings.RemoveSuffix(newUrl.pathWithoutApp, "/" + newUrl.fileName, GalviRen.Case.Insenzitive);

            if (p == "")
            {
                Url originalUrl = new Url(url);
                return new RewriteInfo(url);

            }

            newUrl.pathWithoutApp = p + newUrl.extension;

            rwInfo.url = newUrl;

        }





        for (int i = lastVarIdIdx; i < MAX_VARS; i++)
        {

            string key = i == 0 ? "r" : String.Format("r{0}", i + 1);

            string av = url.query[key];

            if (av != null)
            {
                rwInfo.args[i] = av;

                varId = VarIdUtils.DecodeInt(av);

                if (varId > -1)
                {

                    Variable v2 = Variable.GetById(varId, NotFoundMode.DefaultGroupForTheGroup);
                    rwInfo.variables[i] = v2;

                }


            }

        }



        // slugy
        string p3 = PageSlugUtils.RewriteToOriginal(rwInfo.url.pathWithoutApp);
        rwInfo.url.pathWithoutApp = p3;

        rwInfo.AddOutputCacheKey(url.fullUrlWithoutAnchor);

        return rwInfo;

    }
}
}
