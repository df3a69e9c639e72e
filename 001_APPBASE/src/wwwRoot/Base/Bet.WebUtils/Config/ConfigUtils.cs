using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using GalviRen;
using System.Web;

namespace Bet.WebUtils
{
    /// <summary>
    /// Config utilities
    /// </summary>
    public class ConfigUtils
    {
        private ConfigUtils() { }

        /// <summary>
        /// Metoda vrati kolekci uzlu dle zadaneho xPath.
        /// Dovoluje formatovani dotazu, dle parametru v objektu args.
        /// </summary>
        /// <param name="xDoc">xml dokument</param>
        /// <param name="xPath">formatovany Xpath retezec</param>
        /// <param name="args">objekty pouzite do formatovaneho retezce</param>
        public static XmlNodeList GetNodes(XmlDocument xDoc, string xPath, params object[] args)
        {
            return ConfigUtils.GetNodes(xDoc, String.Format(xPath, args));
        }

        /// <summary>
        /// Metoda vrati kolekci uzlu dle zadaneho xPath.
        /// </summary>
        /// <param name="xDoc">xml dokument</param>
        /// <param name="xPath">Xpath retezec</param>
        public static XmlNodeList GetNodes(XmlDocument xDoc, string xPath)
        {
            XmlElement ele = xDoc.DocumentElement;
            if (ele == null)
            {
                return null;
            }
            xPath = "/" + ele.Name + xPath;

            xPath = XPathPreparer.Prepare(xPath);

            XmlNamespaceManager xInc = new XmlNamespaceManager(new NameTable());
            xInc.AddNamespace("cfg", ele.Attribute("xmlns"));
            return xDoc.SelectNodes(xPath, xInc);
        }

        /// <summary>
        /// Metoda vrati kolekci uzlu dle zadaneho xPath.
        /// </summary>
        /// <param name="xNode">xml uzel</param>
        /// <param name="xPath">Xpath retezec</param>
        public static XmlNodeList GetNodes(XmlNode xNode, string xPath)
        {
            XmlElement ele = xNode.OwnerDocument.DocumentElement;
            if (ele == null)
            {
                return null;
            }
            xPath = xPath.RemovePrefix("/", Case.Insenzitive);
            if (!xPath.StartsWith("/") && !xPath.StartsWith("@"))
            {
                xPath = "cfg:" + xPath;
            }

            xPath = XPathPreparer.Prepare(xPath);

            XmlNamespaceManager xInc = new XmlNamespaceManager(new NameTable());
            xInc.AddNamespace("cfg", ele.Attribute("xmlns"));
            return xNode.SelectNodes(xPath, xInc);
        }

        /// <summary>
        /// Metoda vrati uzel dle zadaneho xPath.
        /// </summary>
        /// <param name="xDoc">xml dokument</param>
        /// <param name="xPath">Xpath retezec</param>
        public static XmlNode GetNode(XmlDocument xDoc, string xPath)
        {
            XmlElement ele = xDoc.DocumentElement;
            if (ele == null)
            {
                return null;
            }
            xPath = "/" + ele.Name + xPath;

            xPath = XPathPreparer.Prepare(xPath);

            XmlNamespaceManager xInc = new XmlNamespaceManager(new NameTable());
            xInc.AddNamespace("cfg", ele.Attribute("xmlns"));
            return xDoc.SelectSingleNode(xPath, xInc);
        }

        /// <summary>
        /// Metoda vrati uzel dle zadaneho xPath.
        /// Dovoluje formatovani dotazu, dle parametru v objektu args.
        /// </summary>
        /// <param name="xDoc">xml dokument</param>
        /// <param name="xPath">formatovany Xpath retezec</param>
        /// <param name="args">objekty pouzite do formatovaneho retezce</param> 
        /// <returns>xml uzel</returns>
        public static XmlNode GetNode(XmlDocument xDoc, string xPath, params object[] args)
        {
            return GetNode(xDoc, String.Format(xPath, args));
        }

        /// <summary>
        /// Metoda vrati uzel dle zadaneho xPath. 
        /// </summary>
        /// <param name="xNode">xml uzel</param>
        /// <param name="xPath">Xpath retezec</param>
        public static XmlNode GetNode(XmlNode xNode, string xPath)
        {
            XmlElement ele = xNode.OwnerDocument.DocumentElement;
            if (ele == null)
            {
                return null;
            }
            xPath = xPath.RemovePrefix("/", Case.Insenzitive);
            if (!xPath.StartsWith("/") && !xPath.StartsWith("@"))
            {
                xPath = "cfg:" + xPath;
            }

            xPath = XPathPreparer.Prepare(xPath);

            XmlNamespaceManager xInc = new XmlNamespaceManager(new NameTable());
            xInc.AddNamespace("cfg", ele.Attribute("xmlns"));
            return xNode.SelectSingleNode(xPath, xInc);
        }

        /// <summary>
        /// Metoda vrati hodnotu uzlu v XMl dle zadaneho xPath.
        /// </summary>
        /// <param name="xDoc">xml dokument</param>
        /// <param name="xPath">Xpath retezec</param>
        /// <returns>hodnota uzlu</returns>
        public static string GetNodeValue(XmlDocument xDoc, string xPath)
        {
            XmlNode xNode = GetNode(xDoc, xPath);
            String value = "";
            if (xNode != null)
            {
                if (xNode.NodeType == XmlNodeType.Element)
                {
                    value = xNode.InnerXml;
                }
                else
                {
                    value = xNode.Value;
                }
            }
            return value;
        }

        /// <summary>
        /// Metoda vrati hodnotu uzlu v XMl dle zadaneho xPath.
        /// Dovoluje formatovani dotazu, dle parametru v objektu args.
        /// </summary>
        /// <param name="xDoc">xml dokument</param>
        /// <param name="xPath">formatovany Xpath retezec</param>
        /// <param name="args">objekty pouzite do formatovaneho retezce</param> 
        /// <returns>hodnota uzlu</returns>
        public static string GetNodeValue(XmlDocument xDoc, string xPath, params object[] args)
        {
            return GetNodeValue(xDoc, String.Format(xPath, args));
        }

        /// <summary>
        /// Metoda vrati hodnotu uzlu dle zadaneho xPath. 
        /// </summary>
        /// <param name="xNode">xml uzel</param>
        /// <param name="xPath">Xpath retezec</param>
        /// <returns>hodnota uzlu</returns>
        public static string GetNodeValue(XmlNode xNode, string xPath)
        {
            XmlNode xPNode = GetNode(xNode, xPath);
            String value = "";
            if (xPNode != null)
            {
                if (xPNode.NodeType == XmlNodeType.Element)
                {
                    value = xPNode.InnerXml;
                }
                else
                {
                    value = xPNode.Value;
                }
            }
            return value;
        }


        /// <summary>
        /// Metoda vrati jestli uzel dle zadaneho xPath exustuje.
        /// </summary>
        /// <param name="xDoc">xml dokument</param>
        /// <param name="xPath">Xpath retezec</param>
        /// <returns>true pokud xml uzel existuje</returns>
        public static bool IsNodeExists(XmlDocument xDoc, string xPath)
        {
            return GetNode(xDoc, xPath) != null;
        }

        /// <summary>
        /// Metoda vrati jestli uzel dle zadaneho xPath exustuje.
        /// Dovoluje formatovani dotazu, dle parametru v objektu args.
        /// </summary>
        /// <param name="xDoc">xml dokument</param>
        /// <param name="xPath">formatovany Xpath retezec</param>
        /// <param name="args">objekty pouzite do formatovaneho retezce</param> 
        /// <returns>true pokud xml uzel existuje</returns> 
        public static bool IsNodeExists(XmlDocument xDoc, string xPath, params object[] args)
        {
            return IsNodeExists(xDoc, String.Format(xPath, args));
        }

        /// <summary>
        /// Metoda vrati jestli uzel dle zadaneho xPath exustuje 
        /// </summary>
        /// <param name="xNode">xml uzel</param>
        /// <param name="xPath">Xpath retezec</param>
        /// <returns>true pokud xml uzel existuje</returns>
        public static bool IsNodeExists(XmlNode xNode, string xPath)
        {
            return GetNode(xNode, xPath) != null;
        }

        /// <summary>
        /// Metoda slouzi k rozpoznani, jestli dana vyjimka byla vyvolana
        /// pri pokusu o naèteni config souboru.
        /// </summary>
        /// <param name="ex">vyjimka pokud je vyhozena ke zpracovani</param>
        /// <returns>vrati ConfigException pokud doslo k takove vyjimce, v
        /// opacnem pripade vraci null</returns>
        public static ConfigException IsConfigException(Exception ex)
        {
            if (ex is ConfigException)
            {
                return (ConfigException)ex;
            }
            else if (ex.InnerException != null && ex.InnerException is ConfigException)
            {
                return (ConfigException)ex.InnerException;
            }
            return null;
        }

        /// <summary>
        /// Metoda slouzi k zapisu u vypisu zpravy o vyjimce v configu, 
        /// dle jednotnych wsx predpisu. 
        /// </summary>
        /// <param name="ex">ConfigException, získané jako návratová hodnota IsConfigException</param>
        /// <param name="statusCode">kod, kterym bude odeslan error</param>
        public static void WriteConfigException(ConfigException ex, int statusCode)
        {
            string html =
@"
<html>
<head>
<title>ConfigException</title>

<style>
body {{ font-family: ""Verdana""; font-size: .7em; }} 
h1 {{ font-size: 18pt; font-weight: normal; color: red; }}
h2 {{ font-size: 14pt; font-weight: normal; color: maroon; font-style: italic; }}
hr {{ border-top: 1px solid #fff; border-bottom: 1px solid silver; color: #fff }}	

</style>
</head>
<body>

<h1>V aplikaci {0} došlo k chybě.</h1>
<hr />
<h2>{1}</h2>

<p><b>Popis:</b></p>
{2}

<hr />

<!-- Toto je vypln kvuli spravnemu zobrazeni v IE. Je pozadovano, aby stranka mela nejmene 1024B. -->
<!--                                                                                              -->
<!--                                                                                              -->
<!--                                                                                              -->
<!--                                                                                              -->
<!--                                                                                              -->
<!--                                                                                              -->
<!--                                                                                              -->
<!--                                                                                              -->
<!--                                                                                              -->

</body>
</html>
";
            string errs = "";
            if (ex.errors != null)
            {
                foreach (string err in ex.errors)
                {
                    errs += String.Format("<p>{0}</p>", err);
                }
            }
            html = String.Format(html, Configs.AppPath, ex.Message, errs);

            HttpContext.Current.Response.StatusCode = statusCode;
            HttpContext.Current.Response.Write(html);
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// <see cref="XPathPreparer"/> je internal trida pro priporavu xPath dotazu, 
        /// aby bylo mozne je aplikovat i na jimenne prostory.
        /// 
        /// Trida vznikla z duvodu zlepseni citelnosti kodu. Protoze se jedna o tridu
        /// zcela vyhrazenou pro kod ConfigUtils, je implementovana jako vnorena trida.
        /// </summary>
        private class XPathPreparer
        {
            protected List<string> segments;

            protected XPathPreparer() { }

            /// <summary>
            /// Prepare - metoda upravi xPath dotaz tak, aby fungoval v 
            /// kombinaci s jiminnými prostory.
            /// </summary>
            /// <param name="xPath">puvodni dotaz</param>
            public static string Prepare(string xPath)
            {
                XPathPreparer x = new XPathPreparer();
                return x.InnerPrepare(xPath);
            }

            /// <summary>
            /// InnerPrepare - extrahuje odlisnou cast pozadavku, doplni prefix
            /// jmenneho prostoru a na konci se postara o poslozeni.
            /// </summary>
            protected string InnerPrepare(string xPath)
            {
                // Extrahuje z pozadavku odlišnou èást a uschová ji. 
                xPath = rxAtts.Replace(xPath, new MatchEvaluator(Evalutor));

                // lomitka, ktere nasleduji za jinym lomitkem jsou nahrazena 
                // dotazem na implicitni jmenny prostor.
                xPath = rxLom.Replace(xPath, "${lom}cfg:");
                // Pokud raw xPath za lomitkem zacina zavinacem (pro vyber atributu)
                // pak je cfg:@ nahrazeno zpet za @
                xPath = xPath.Replace("/cfg:@", "/@");


                // Ulozene nestandardni casti jsou vraceny tam, odkud byli sebrany.
                if (segments != null)
                {
                    for (int i = 0; i < segments.Count; i++)
                    {
                        xPath = xPath.Replace("{" + i.ToString() + "}", segments[i]);
                    }
                }

                return xPath;
            }

            /// <summary>
            /// Evalutor je delegat, ktery je pouzit v ramci metody Replace tøídy System.Text.RegularExpressions.Regex. Uschova nalezenou cast a vrací misto ni zastupny znak.
            /// </summary>
            protected string Evalutor(Match m)
            {
                if (segments == null)
                {
                    segments = new List<string>();
                }
                segments.Add(m.Value);
                return "{" + (segments.Count - 1).ToString() + "}";
            }

            protected static Regex rxAtts = new Regex(@"=""[^""]*/[^""]*""", RegexOptions.Compiled);
            protected static Regex rxLom = new Regex(@"(?<lom>/+)", RegexOptions.Compiled);
        }
    }




}
