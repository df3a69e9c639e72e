using System;
using System.Text.RegularExpressions;

namespace GalviRen
{
    /// <summary>
    /// Trida HtmlUtils je toolkit pro praci s textem z HTML stranky a pro jeho formatovani.
    /// </summary>
    public static class HtmlUtils
    {
        /// <summary>
        /// Zneškodní nebezpečný text: odstraní HTML znaky, odstraní skripty, odstraní události.
        /// </summary>
        /// <param name="vstup">Vstup</param>
        /// <param name="vystup">Výstup</param>
        /// <returns>True, pokud byl text modifikován.</returns>
        public static bool RemoveUnsafeHtml(string vstup, out string vystup)
        {
            // The string overload does the work. String != compares content, so the result is true
            // only when something was removed, and false for null input.
            vystup = RemoveUnsafeHtml(vstup);
            return vystup != vstup;
        }

        /// <summary>
        /// Zneškodní nebezpečný text: odstraní HTML znaky, odstraní skripty, odstraní události.
        /// </summary>
        /// <param name="ret">Zneškodňovaný text.</param>
        /// <returns>Zneškodněný text.</returns>
        public static string RemoveUnsafeHtml(string ret)
        {
            string res = ret;
            if (res == null)
                return null;
            
            // Whole elements go before the attribute pass, so their contents are never scanned.
            // Names match as prefixes with no word boundary, so "frame" also hits "<frameset" and
            // "script" hits "<scripts".
            res = RemoveTag("script", res);
            res = RemoveTag("frameset", res);
            res = RemoveTag("frame", res);
            res = RemoveTag("iframe", res);
            res = RemoveTag("object", res);
            res = RemoveTag("embed", res);

            // One pass drops at most one attribute per tag, because the kept group consumes the
            // tag text up to that attribute. The loop repeats until no on... handler and no
            // javascript: or vbscript: href/src is left. Only the ${nechat} part of each match
            // survives.
            while (reUnsafeHtml.IsMatch(res))
                res = reUnsafeHtml.Replace(res, "$" + "{nechat}");

            res = RemoveCdata(res);
            return res;
        }

        /// <summary>
        /// Odstraní zadaný tag včetně jeho obsahu.
        /// </summary>
        /// <param name="tag">Tag který chceme odstranit bez lomítka.</param>
        /// <param name="ret">Vstupní text.</param>
        /// <returns>Zneškodněný text.</returns>
        public static string RemoveTag(string tag, string ret)
        {
            string res = ret;
            if (res == null)
                return null;
            
            // The tag name goes into the pattern unescaped, so it must be a plain name. The first
            // pass keeps the opening tag and drops the content and closing tag. The second pass
            // drops the remaining opening tags, unclosed ones included. Example: "a<script
            // x>b</script>c" → "a<script x>c" → "ac".
            Regex r = new Regex(String.Format("(?<nechat><{0}.*?>)(?<odstranit>.*?</{0}.*?>)", tag), RegexOptions.IgnoreCase | RegexOptions.Singleline);
            while (r.IsMatch(res))
                res = r.Replace(res, "$" + "{nechat}");

            r = new Regex(String.Format("<{0}.*?>", tag), RegexOptions.IgnoreCase | RegexOptions.Singleline);
            while (r.IsMatch(res))
                res = r.Replace(res, "");
            return res;
        }

        private static Regex reUnsafeHtml = new Regex("(?<nechat><[^>]*\\s|<\\w+/)(?<nahradit>on\\S*?\\s*=\\s*\".*?\"|on\\S*?\\s*=\\s*'.*?'|on\\S*?\\s*=\\s*[^\\s>]+|(?:href|src)\\s*=\\s*\"\\s*(?:java|vb)script:.*?\"|(?:href|src)\\s*=\\s*'\\s*(?:java|vb)script:.*?'|(?:href|src)\\s*=\\s*(?:java|vb)script:[^\\s>]*)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Odstraní všechny CDATA bloky, které se někdy v ajaxech objeví.
        /// </summary>
        /// <param name="ret">Vstupní text.</param>
        /// <returns>Zneškodněný text.</returns>
        public static string RemoveCdata(string ret)
        {
            string res = ret;
            if (res == null)
                return null;
            while (reCdata.IsMatch(res))
                res = reCdata.Replace(res, "");
            return res;
        }

        private static Regex reCdata = new Regex("<!\\[cdata\\[.*?\\]\\]>", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Odstraní dlouhá slova (pro zabránění rozbíjení stránky)
        /// </summary>
        /// <param name="text">Vstupní text.</param>
        /// <returns>Zneškodněný text.</returns>
        public static string IgnoreLongWords(string text)
        {
            // Whole runs of 25 or more non-space characters are deleted, not shortened. A null
            // text throws.
            return reLongWord.Replace(text, "");
        }

        private static Regex reLongWord = new Regex("\\S{25,}", RegexOptions.Compiled);

        /// <summary>
        /// Nahradí v HTML textu &lt; &gt;.
        /// Pokud najde entitu, např. &amp;lt;, pak nahrazuje pouze &lt;.
        /// </summary>
        /// <param name="text">Vstupní text.</param>
        /// <returns>Téměř bezpečný text.</returns>
        [HasTest("T4")]
        public static string ToHtml(this string text)
        {
            if (text != null)
            {
                // & must be escaped first. Otherwise the & of each &lt; and &gt; produced below
                // would be escaped again.
                text = text.Replace("&", "&amp;");
                text = text.Replace("<", "&lt;");
                text = text.Replace(">", "&gt;");
                // A backslash before & becomes a plain & again and the backslash is consumed:
                // "\&nbsp;" → "&nbsp;".
                text = text.Replace("\\&amp;", "&");
            }
            return text;
        }

        [HasTest("T3")]
        public static string ToHtmlAttribute(this string text)
        {
            if (text != null)
            {
                text = text.Replace("&", "&amp;");
                text = text.Replace("<", "&lt;");
                text = text.Replace(">", "&gt;");
                // Double quotes are escaped but single quotes are not, so the result belongs
                // inside a double-quoted attribute.
                text = text.Replace("\"", "&quot;");
                text = text.Replace("\\&amp;", "&");
            }
            return text;
        }

        /// <summary>
        /// Nahradí v HTML textu entity: &amp;lt; &amp;gt; &amp;amp;
        /// </summary>
        /// <param name="text">Vstupní text.</param>
        /// <returns>Téměř bezpečný text.</returns>
        public static string FromHtml(string text)//Must be used with caution !!!
        {
            if (text != null)
            {
                text = text.Replace("&lt;", "<");
                text = text.Replace("&gt;", ">");
                // This runs last, so "&amp;lt;" becomes "&lt;" and not "<".
                text = text.Replace("&amp;", "&");//Nefunguje, pokud existuje např. &amp;amp;. To asi není definováno.
            }
            return text;
        }

        private static Regex reTag = new Regex("<.+?>", RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Odstraní HTML tagy.
        /// </summary>
        /// <param name="text">Vstupní text.</param>
        /// <returns>Výstupní text.</returns>
        public static string RemoveAllTags(string text)
        {
            string res = text;
            // Block tags become a space first so adjacent blocks don't run together:
            // "<p>a</p><p>b</p>" → " a b ". Inline tags just vanish: "a<b>c</b>" → "ac". A null
            // text throws.
            res = reBlockTag.Replace(res, " ");
            res = reTag.Replace(res, "");
            res = reDoubleSpaces.Replace(res, " ");
            return res;
        }

        [HasTest("T2")]
        private static Regex reBlockTag = new Regex(@"</{0,1}(p|div|ul|li|ol|br|h\d|td|pre)\b.*?>", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static Regex reDoubleSpaces = new Regex(@"(&nbsp;|\s)+", RegexOptions.Compiled);

        /// <summary>
        /// This matches a one-letter word from the set that is followed by whitespace. (?&lt;!&lt;)
        /// keeps tag starts like "&lt;a " out. Example: "v Praze" → "v&amp;nbsp;Praze".
        /// </summary>
        private static Regex rePredlozky = new Regex(@"(?<predl>(?<!<)\b[aikosuvz])\s+", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// It works on already escaped text: "A &amp;amp; B" → "A &amp;amp;&amp;nbsp;B".
        /// </summary>
        private static Regex reAmpPredlozka = new Regex(@"&amp;\s+", RegexOptions.Compiled | RegexOptions.IgnoreCase);


        /// <summary>
        /// Nahradí za jednou mezerou mezi číslem, znakem a slovem.
        /// </summary>
        /// <param name="text">Vstupní text.</param>
        /// <returns>Výstupní text.</returns>
        [HasTest("T1")]
        public static string HtmlPredlozky(string text)
        {
            string res = text;
            if (res != null){
                res = rePredlozky.Replace(res, "${predl}&nbsp;");
                res = reAmpPredlozka.Replace(res, "&amp;&nbsp;");
            }
            return res;
        }

        /// <summary>
        /// Example: "10 kg" → "10&amp;nbsp;kg".
        /// </summary>
        private static Regex reCisla = new Regex("(?<predl>\\d)\\s+", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public static string HtmlCisla(string text)
        {
            string res = text;
            if (res != null){
                res = reCisla.Replace(res, "${predl}&nbsp;");
            }
            return res;
        }

        private static Regex reEmail = new Regex(@"([-a-zA-Z_0-9.]+@[-a-zA-Z_0-9\.]+)", RegexOptions.Compiled);

        /// <summary>
        /// Převede emaily na hypertextové odkazy
        /// </summary>
        public static string ActiveEmail(string s)
        {
            return reEmail.Replace(s, delegate(Match m)
            {
                return string.Format("<a href=\"mailto:{0}\">{0}</a>",
                    m.ToString());
            });
        }

        /// <summary>
        /// Zformátuje text, t.j. netáhne řádky, řeší hvězdičkovou tučnost, převádí na HTML.
        /// </summary>
        /// <param name="s">Text.</param>
        /// <returns>Zformátovaný text.</returns>
	    public static string FormatText(this string s)
        {
            HtmlFormatProperties fm = new HtmlFormatProperties();
            fm.ToHtml = true;
            fm.Predlozky = false;
            fm.Cisla = false;
            return FormatText(s, fm);
        }

        /// <summary>
        /// Zformátuje text pomocí daných vlastností.
        /// </summary>
        /// <param name="s">Text.</param>
        /// <param name="prop">Vlastnosti formátování.</param>
        /// <returns>Zformátovaný text.</returns>
        public static string FormatText(this string s, HtmlFormatProperties prop)
        {
            if (s == null)
                return null;

            // ToHtml runs before the bold and line-break markup is added, so those inserted tags
            // stay unescaped. The optional passes swallow any whitespace, newlines too, so
            // "v\nPraze" loses its line break.
            if (prop.ToHtml)
                s = ToHtml(s);

            if (prop.Predlozky)
                s = HtmlPredlozky(s);
            if (prop.Cisla)
                s = HtmlCisla(s);

            // The match is lazy and without Singleline. So "*a* *b*" gives two bold runs, a bold
            // run never spans a line, and a lone asterisk stays.
            s = reBold.Replace(s, "<b>${bold}</b>");

            // \r is dropped after \n is converted, so CRLF and LF each yield one <br />.
            s = s.Replace("\n", "<br />").Replace("\r", "");

            s = s.Replace("\t", "&nbsp;&nbsp;");

            return s;
        }

        public static string UpperCase(string v)
        {
            // Every <...> and &...; span is copied back from the original at the same index. This
            // relies on the case change keeping the length. Example: "a&nbsp;b" → "A&nbsp;B". A
            // null input throws.
            string resultX = v.ToUpper();

            //system tags cannot be upper case
            MatchCollection matches = reChCase.Matches(v);
            foreach (Match match in matches){
                resultX = Strings.Replace_ext(resultX, match.Index, match.Length, v.Substring(match.Index, match.Length));
            }
            return resultX;
        }

        public static string LowerCase(string v)
        {
            // Markup spans keep their original case, as in UpperCase.
            string resultX = v.ToLower();

            //system tags cannot be upper case
            MatchCollection matches = reChCase.Matches(v);
            foreach (Match match in matches){
                resultX = Strings.Replace_ext(resultX, match.Index, match.Length, v.Substring(match.Index, match.Length));
            }
            return resultX;
        }

        private static Regex reBold = new Regex(@"\*(?<bold>.*?)\*", RegexOptions.Compiled);

        private static Regex reChCase = new Regex("<.*?>|&.*?;", RegexOptions.Compiled);
    }
}
