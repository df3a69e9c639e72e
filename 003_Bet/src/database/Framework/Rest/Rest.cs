/*
 * Converts lightweight markup text for the text CMS into HTML, and checks the file references in
 * such text. Format and SimpleFormat each create a fresh instance that holds the working string in
 * ret and the parked fragments in parts. They then run a fixed chain of steps, each of which
 * rewrites ret. Fragments that later steps must not touch, such as code, raw html and link tags,
 * are swapped for "@part-N;" tokens by AddPart and put back by PartsBack near the end. Because of
 * that, the order of the steps matters.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Bet;
using GalviRen;

namespace Bet.JellyPot
{
    /******************************************************/
    /* Rest interpretace textu pro textovou cms v JellyPotu
    /*
    /* Není to klasická REST, ale protože je to rest interpretace textu,
    /* jininak pojmenovat neumím (opté rozum,...)
    /*
    /* Day 1. - 16. prosince 2017
    /******************************************************/
    public class Rest
    {
        protected List<string> parts;
        /// <summary>
        /// The text being converted: every step reads and overwrites it, and Format and
        /// SimpleFormat return it when the chain is done.
        /// </summary>
        protected string ret;

        /// <summary>
        /// Přidá část textu do seznamu part.
        /// Poté vrátí místo těchto textů text dočasný, který we slovníku nemůže
        /// vyskytnout a popřípadě návratovou hodnotu by taky neměl, aby šlo snadno
        /// provést záměny.
        ///
        /// Protože proběhne jako první, stane se, že pod tímto "substitučním textem"
        /// v textu jsou díky němu uloženy další části, které budou substituovány záměnou
        /// substitučního textu obsaženého v prvním textu (opravdu substitučního textu)
        /// za znovu substituovaný text.
        ///
        /// </summary>
        protected string AddPart(string s)
        {
            if (parts == null) parts = new List<string>();

            parts.Add(s);
            // The token is built from the index of the new item, so the first call returns
            // "@part-0;" and the second returns "@part-1;".
            return "@part-" + (parts.Count - 1) + ";";
        }

        /// <summary>
        /// Vhodit prvky slovníku zpět do textu.
        ///
        /// Slovník obsahuje stále uložené části textu, kde každý další se mohu opakovat:
        /// - odkazy...
        /// - zvýrazněné části (podivně předtím)
        ///
        /// První zpacká část textu, nalezne jej a vloží jej zpět do textu retext.
        /// V retextu následně nalezne další a vloží bez další interpretace.
        ///
        /// Protože se nemusí vyskytovat v prvotním textu, stái a to platí obecněji, že
        /// jejich index je větší než index části textu, kde se tyto substituty nachází, tj.
        /// smí se zpacávat od konce.
        /// </summary>
        protected void PartsBack()
        {
            if (parts == null) return;

            for (int i = parts.Count - 1; i >= 0; i--)
            {
                // The trailing ";" keeps "@part-1;" from matching inside "@part-10;". Going from
                // the highest index down expands an outer fragment first, for example a link whose
                // URL held a code token. The inner "@part-N;" that this puts back into ret has a
                // lower index and is replaced on a later pass.
                ret = ret.Replace("@part-" + i + ";", parts[i]);
            }
        }

        protected Rest(string text)
        {
            // No trimming or checks happen here; the Inner methods handle blank text.
            ret = text;
        }

        public static string Format(string text)
        {
            // A new instance for each call, so parts never carry over from one text to the next.
            var rest = new Rest(text);
            rest.InnerFormat();
            return rest.ret;
        }

        public static string SimpleFormat(string text)
        {
            // Inline-only variant: it builds no paragraphs, headings, lists or <pre> code blocks.
            var rest = new Rest(text);
            rest.InnerSimpleFormat();
            return rest.ret;
        }


        protected void InnerSimpleFormat()
        {
            // Blank or whitespace-only text is returned as given, not trimmed: "  " stays "  ".
            if (ret.Trim() == "") return;

            ret = HtmlUtils.ToHtml(ret.Trim());

            // This must run before any AddPart. After it, every "@" typed by the user reads
            // "@zavinac;", so the only "@part-N;" sequences left in ret are real tokens.
            RidiciZnakyStart();

            var code = reHtmlCodeA.Matches(ret);
            // Matches are replaced from the last to the first. Replace_ext works by index, and a
            // replacement of a different length shifts only the positions after it, so the earlier
            // matches still hold valid indexes.
            for (int i = code.Count - 1; i >= 0; i--)
            {
                var m = code[i];
                // The html content goes through FromHtml and is parked whole, so no later step
                // alters it; unlike InnerFormat, no [html] markers stay around the token.
                var subst = AddPart(HtmlUtils.FromHtml(m.Groups["obsah"].Value));
                ret = ret.Replace_ext(m.Index, m.Length, subst);
            }

            code = reHtmlCodeB.Matches(ret);
            for (int i = code.Count - 1; i >= 0; i--)
            {
                var m = code[i];
                var subst = AddPart(HtmlUtils.FromHtml(m.Groups["obsah"].Value));
                ret = ret.Replace_ext(m.Index, m.Length, subst);
            }

            // Links are parked before the inline styles run, so URLs keep their "_", "*", "--" and
            // "|" characters. Links also run before ZalomeniRadku, so the "|" in "[url|text]" acts
            // as the link separator and not as a line break.
            OdkazyVse();
            DlouhaPomlcka();
            Bold();
            HorniIndex();
            Podtrzeni();
            ZalomeniRadku();

            // These run while the fragments are still parked, so they never see link markup, code
            // or raw html.
            ret = HtmlUtils.HtmlPredlozky(ret);
            ret = HtmlUtils.HtmlCisla(ret);

            // Parts go back before RidiciZnakyBack, because the parked fragments were cut from ret
            // after "@" had become "@zavinac;", and they need restoring too.
            PartsBack();
            RidiciZnakyBack();
        }


        /// <summary>
        /// Full variant: besides the inline steps, it builds paragraphs, &lt;pre&gt; code blocks,
        /// headings and bulleted lists.
        /// </summary>
        [HasTest("T1, T2", "Zatim jsou napsany testy pouze pro seznamy a odkazy")]
        protected void InnerFormat()
        {
            if (ret.Trim() == "") return;

            ret = HtmlUtils.ToHtml(ret.Trim());

            RidiciZnakyStart();

            var code = reCode.Matches(ret);
            for (int i = code.Count - 1; i >= 0; i--)
            {
                var m = code[i];
                // Code content is parked as it stands, without FromHtml. The [code] markers stay
                // visible so that reCodeB can find the block again once paragraphs exist.
                var subst = "[code]" + AddPart(m.Groups["obsah"].Value) + "[/code]";
                ret = ret.Replace_ext(m.Index, m.Length, subst);
            }

            code = reHtmlCodeA.Matches(ret);
            for (int i = code.Count - 1; i >= 0; i--)
            {
                var m = code[i];
                var subst = "[html]" + AddPart(HtmlUtils.FromHtml(m.Groups["obsah"].Value)) + "[/html]";
                ret = ret.Replace_ext(m.Index, m.Length, subst);
            }

            code = reHtmlCodeB.Matches(ret);
            for (int i = code.Count - 1; i >= 0; i--)
            {
                var m = code[i];
                // Both html forms, "[html:...]" and "[html]...[/html]", end up as
                // "[html]@part-N;[/html]", so reHtmlCodeC only has to handle one shape.
                var subst = "[html]" + AddPart(HtmlUtils.FromHtml(m.Groups["obsah"].Value)) + "[/html]";
                ret = ret.Replace_ext(m.Index, m.Length, subst);
            }

            // A blank line splits paragraphs: "a\n\nb" becomes "<p>a</p><p>b</p>", while a single
            // newline stays inside its paragraph, and the whitespace around a break is swallowed.
            ret = "<p>" + reOdstavce.Replace(ret, "</p><p>") + "</p>";

            // The first alternative of reCodeB takes a code block that fills a whole paragraph
            // together with its <p> and </p>, so <pre> does not end up inside <p>. The second
            // alternative catches a block that sits inside other text.
            code = reCodeB.Matches(ret);
            for (int i = code.Count - 1; i >= 0; i--)
            {
                var m = code[i];
                var subst = "<pre>" + m.Groups["obsah"].Value + "</pre>";
                ret = ret.Replace_ext(m.Index, m.Length, subst);
            }

            code = reHtmlCodeC.Matches(ret);
            for (int i = code.Count - 1; i >= 0; i--)
            {
                var m = code[i];
                var obsah = m.Groups["obsah"].Value;
                // Only the markers, and an enclosing paragraph when present, are dropped; the
                // token itself stays until PartsBack.
                ret = ret.Replace_ext(m.Index, m.Length, obsah);
            }


            // Lists need the paragraphs first, because reOdrazky runs from a "- " line at the
            // start of a paragraph or of any line up to that paragraph's "</p>".
            ret = reOdrazky.Replace(ret, FormatujSeznam);

            // Headings run before Bold and the other inline steps, because the heading patterns
            // reject content with "<" or ">", so a title that already held <strong> would no
            // longer match.
            Nadpisy();
            OdkazyVse();
            DlouhaPomlcka();
            Bold();
            HorniIndex();
            Podtrzeni();
            ZalomeniRadku();

            ret = HtmlUtils.HtmlPredlozky(ret);
            ret = HtmlUtils.HtmlCisla(ret);

            PartsBack();
            RidiciZnakyBack();
        }

        protected void RidiciZnakyStart()
        {
            ret = ret.Replace("@", "@zavinac;");
            // In C#, "\\\\" is two backslash characters, an escaped backslash in the text. It is
            // hidden so that it cannot escape the next character in later steps, and
            // RidiciZnakyBack turns it into a single "\".
            ret = ret.Replace("\\\\", "@backslash;");
        }

        protected void RidiciZnakyBack()
        {
            ret = ret.Replace("@backslash;", "\\");
            ret = ret.Replace("@zavinac;", "@");
        }

        protected void Nadpisy()
        {
            // A paragraph whose last line is three or more "=" becomes h2, with the lines above as
            // the title: "<p>Title\n===</p>" gives "<h2>Title</h2>"; "-" gives h3 and "." gives
            // h4.
            ret = reH2.Replace(ret, FormatujNadpisH2);
            ret = reH3.Replace(ret, FormatujNadpisH3);
            ret = reH4.Replace(ret, FormatujNadpisH4);
        }

        protected string FormatujNadpisH2(Match m)
        {
            return FormatujNadpis("h2", m);
        }

        protected string FormatujNadpisH3(Match m)
        {
            return FormatujNadpis("h3", m);
        }

        protected string FormatujNadpisH4(Match m)
        {
            return FormatujNadpis("h4", m);
        }

        protected string FormatujNadpis(string tag, Match m)
        {
            // The captured title still ends with the newline before the underline row, and TrimEnd
            // drops it.
            var obsah = m.Groups["obsah"].Value.TrimEnd('\n', '\r');
            return string.Format("<{0}>{1}</{0}>", tag, obsah);
        }

        protected static string FormatujSeznam(Match m)
        {
            var seznam = m.Groups["obsah"].Value;
            // For obsah "- a\n- b", reLi gives "</li><li>a\n</li><li>b"; removing the first
            // "</li>" and wrapping yields "<ul><li>a\n</li><li>b</li></ul>".
            seznam = reLi.Replace(seznam, "</li><li>");
            seznam = "<ul>" + Strings.RemovePrefix(seznam, "</li>", Case.Senzitive) + "</li></ul>";
            // Indented "  - " lines are left alone by reLi, whose "^-" needs the dash at the start
            // of the line. reLiLi then turns each run of them before an item's "</li>" into a
            // nested list.
            seznam = reLiLi.Replace(seznam, FormatujZanorenySeznam);

            // When the list starts a paragraph, the match consumed both "<p>" and "</p>", so the
            // list replaces the paragraph. When it starts mid-paragraph, the lines before it still
            // need a "</p>".
            if (m.Groups["perex"].Value != "<p>")
                seznam = "</p>" + seznam;

            return seznam;
        }

        protected static string FormatujZanorenySeznam(Match m)
        {
            var seznam = m.Groups["obsah"].Value;
            seznam = reLiLiLi.Replace(seznam, "</li><li>");
            // For obsah "  - c", reLiLiLi gives "</li><li>c". The number 5 is the length of that
            // leading "</li>", and the result "<ul><li>c</li></ul></li>" also closes the parent
            // item, whose "</li>" the match consumed.
            seznam = "<ul>" + Strings.Substring_ext(seznam, 5, 0) + "</li></ul></li>";
            return seznam;
        }

        protected void Bold()
        {
            // Escaped stars are hidden first and come back as a plain "*", without the backslash.
            ret = ret.Replace("\\*", "@hvezdicka;");
            // Strong runs before em so that "**x**" becomes <strong>x</strong> instead of being
            // taken apart by the single-star pattern. Neither pattern lets the content contain "<"
            // or ">".
            ret = reStrong.Replace(ret, "<strong>${obsah}</strong>");
            ret = reEm.Replace(ret, "<em>${obsah}</em>");
            ret = ret.Replace("@hvezdicka;", "*");
        }

        protected void DlouhaPomlcka()
        {
            ret = ret.Replace("\\--", "@dvePomlcky;");
            // Whitespace on both sides is required and consumed: "a -- b" becomes
            // "a&nbsp;&ndash;&nbsp;b", while "a--b" stays as it is, and "\--" gives a literal
            // "--".
            ret = rePomlcka.Replace(ret, "&nbsp;&ndash;&nbsp;");
            ret = ret.Replace("@dvePomlcky;", "--");
        }

        protected void Podtrzeni()
        {
            ret = ret.Replace("\\_", "@podtrzitko;");
            ret = rePodtrzeni.Replace(ret, "<span class=\"underlined\">${obsah}</span>");
            // After "__x__" has become an underlined span, every remaining single "_" turns into a
            // non-breaking space; only "\_" yields a literal underscore.
            ret = ret.Replace("_", "&nbsp;");
            ret = ret.Replace("@podtrzitko;", "_");
        }

        protected void HorniIndex()
        {
            ret = ret.Replace("\\^", "@striska;");
            // The exponent runs over word characters only: "m^2 s" gives "m<sup>2</sup> s", while
            // "m^2s" puts "2s" in the superscript.
            ret = reHorniIndex.Replace(ret, "<sup>${obsah}</sup>");
            ret = ret.Replace("@striska;", "^");
        }

        protected void ZalomeniRadku()
        {
            // "||" and "\|" both give a literal "|", and every other "|" becomes "<br />".
            ret = ret.Replace("||", "@svislitko;");
            ret = ret.Replace("\\|", "@svislitko;");
            ret = ret.Replace("|", "<br />");
            ret = ret.Replace("@svislitko;", "|");
        }

        protected void OdkazyVse()
        {
            // Escaped brackets are hidden, so "\[x\]" is printed as "[x]" rather than read as a
            // link.
            ret = ret.Replace("\\[", "@lhZavorka;");
            ret = ret.Replace("\\]", "@phZavorka;");

            // File links are handled first, because the plain link patterns would also match
            // "[soubor:x]" and turn it into an ordinary href.
            OdkazySoubory();
            Odkazy();

            ret = ret.Replace("@lhZavorka;", "[");
            ret = ret.Replace("@phZavorka;", "]");
        }

        protected void Odkazy()
        {
            // The composite form goes first, because reOdkazJednoduchy would also match
            // "[url|text]" and use the whole "url|text" as the href.
            ret = reOdkazSlozeny.Replace(ret, SlozenyOdkazM);
            ret = reOdkazJednoduchy.Replace(ret, JednoduchyOdkazM);
        }

        protected string JednoduchyOdkazM(Match m)
        {
            // The whole anchor is parked, with the address used as both the href and the visible
            // text.
            return AddPart(string.Format("<a href=\"{0}\">{0}</a>", m.Groups["odkaz"].Value));
        }

        protected string SlozenyOdkazM(Match m)
        {
            var odkaz = m.Groups["odkaz"].Value;
            var atts = reOdkazSlozenyAtts.Matches(odkaz);
            string dalsiAtts = null;

            // Attributes are cut out of odkaz by index from the last to the first, so the earlier
            // indexes stay valid. Only an attribute named "target", compared without regard to
            // case, is carried into the tag; any other attribute is dropped.
            for (int i = atts.Count - 1; i >= 0; i--)
            {
                var att = atts[i];
                if (Strings.Compare(att.Groups["att"].Value, "target", Case.Insenzitive))
                {
                    if (dalsiAtts == null) dalsiAtts = "";
                    dalsiAtts += string.Format(" {0}=\"{1}\"", att.Groups["att"].Value, att.Groups["val"].Value);
                }
                odkaz = Strings.Replace_ext(odkaz, att.Index, att.Length, "");
            }

            var zacatek = AddPart(string.Format("<a href=\"{0}\"{1}>", odkaz.Trim(), dalsiAtts));
            var konec = AddPart("</a>");
            // The link text stays in ret unparked, so bold, underline and the other later steps
            // still apply to it.
            return zacatek + m.Groups["obsah"].Value + konec;
        }

        protected void OdkazySoubory()
        {
            ret = reSouborSlozeny.Replace(ret, SouborSlozenyOdkazM);
            ret = reSouborJednoduchy.Replace(ret, SouborJednoduchyOdkazM);
        }

        protected string SouborJednoduchyOdkazM(Match m)
        {
            var odkaz = m.Groups["odkaz"].Value;
            var link = FileGallery.FileLink(Language.Empty, odkaz);
            // When FileLink returns an empty string, the bare file name stays in the text, without
            // brackets and without a link.
            if (link == "") return odkaz;

            return AddPart(string.Format("<a href=\"{0}\">{1}</a>", link, odkaz));
        }

        protected string SouborSlozenyOdkazM(Match m)
        {
            var odkaz = m.Groups["odkaz"].Value;
            var link = FileGallery.FileLink(Language.Empty, odkaz);
            if (link == "") return m.Groups["obsah"].Value;

            var zacatek = AddPart(string.Format("<a href=\"{0}\">", link));
            // Only the opening tag is parked; the link text and "</a>" stay visible to the later
            // steps.
            return zacatek + m.Groups["obsah"].Value + "</a>";
        }

        #region konstanty

        protected static Regex reHtmlCodeA =
            new Regex(@"\[html\](?<obsah>.+?)\[/html\]?",
                            RegexOptions.Singleline | RegexOptions.Compiled);

        protected static Regex reHtmlCodeB =
            new Regex(@"\[html:(?<obsah>.+?)\]",
                            RegexOptions.Singleline | RegexOptions.Compiled);

        protected static Regex reCode =
            new Regex(@"\[code\](?<obsah>.*?)\[/code\]",
                            RegexOptions.Singleline | RegexOptions.Compiled);

        /// <summary>
        /// At least two newlines are needed, with optional whitespace around and between them, so a
        /// single line break never splits a paragraph.
        /// </summary>
        protected static Regex reOdstavce =
            new Regex(@"\s*\n\s*(\n\s*)*\n\s*",
                            RegexOptions.Compiled);

        protected static Regex reCodeB =
            new Regex(@"(<p>\s*)\[code\](?<obsah>.*?)\[/code\](\s*</p>)|\[code\](?<obsah>.*?)\[/code\]",
                            RegexOptions.Singleline | RegexOptions.Compiled);

        protected static Regex reHtmlCodeC =
            new Regex(@"(<p>\s*)\[html\](?<obsah>.+?)\[/html\](\s*</p>)|\[html\](?<obsah>.+?)\[/html\]",
                            RegexOptions.Singleline | RegexOptions.Compiled);


        /// <summary>
        /// Singleline lets a list run over several lines, and Multiline lets "^" match at any line
        /// start inside a paragraph.
        /// </summary>
        protected static Regex reOdrazky =
            new Regex(@"(?<perex><p>|^)(?<obsah>-\s+.*?)</p>",
                            RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.Compiled);

        protected static Regex reH2 =
            new Regex(@"<p>(?<obsah>[^\<\>]*)^={3,}\s*</p>",
                            RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.Compiled);

        protected static Regex reH3 =
            new Regex(@"<p>(?<obsah>[^\<\>]*)^-{3,}\s*</p>",
                            RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.Compiled);

        protected static Regex reH4 =
            new Regex(@"<p>(?<obsah>[^\<\>]*)^\.{3,}\s*</p>",
                            RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.Compiled);



        protected static Regex reLi =
            new Regex(@"^-\s+",
                            RegexOptions.Multiline | RegexOptions.Compiled);

        protected static Regex reLiLi =
            new Regex(@"^(?<obsah>\s+-\s+.*?)</li>",
                            RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.Compiled);

        protected static Regex reLiLiLi =
            new Regex(@"^\s+-\s+",
                            RegexOptions.Multiline | RegexOptions.Compiled);

        protected static Regex reStrong =
            new Regex(@"\*\*(?<obsah>[^<>]+?)\*\*",
                            RegexOptions.Compiled);

        protected static Regex reEm =
            new Regex(@"\*(?<obsah>[^<>]+?)\*",
                            RegexOptions.Compiled);

        protected static Regex rePomlcka =
            new Regex(@"(?<pred>\s+)--(?<za>\s+)",
                            RegexOptions.Compiled);

        protected static Regex rePodtrzeni =
            new Regex(@"__(?<obsah>[^<>]+?)__",
                            RegexOptions.Compiled);

        protected static Regex reHorniIndex =
            new Regex(@"\^(?<obsah>(\w|_)+)",
                            RegexOptions.Compiled);

        // [odkaz|text]
        protected static Regex reOdkazSlozeny =
            new Regex(@"\[(?<odkaz>[^<>\]]+)\|(?<obsah>[^<>\]]+)\]",
                            RegexOptions.Compiled);

        // [odkaz]
        protected static Regex reOdkazJednoduchy =
            new Regex(@"\[(?<odkaz>[^<>\]]+)\]",
                            RegexOptions.Compiled);

        protected static Regex reOdkazSlozenyAtts =
            new Regex(@"(?<att>\S+)\s*=\s*""(?<val>.*?)""",
                            RegexOptions.Singleline | RegexOptions.Compiled);

        // [soubor:AAA]
        // [soubor:AAA|slovo]
        protected static Regex reSouborSlozeny =
            new Regex(@"\[((soubor|file):)(?<odkaz>[^<>\]]+)\|(?<obsah>[^<>\]]+)\]",
                            RegexOptions.Compiled);

        protected static Regex reSouborJednoduchy =
            new Regex(@"\[((soubor|file):)(?<odkaz>[^<>\]]+)\]",
                            RegexOptions.Compiled);

        #endregion


        #region Verify

        protected static Regex reVSouborSlozeny =
            new Regex(@"\[((soubor|file):)(?<odkaz>[^<>\]]+)\|(?<obsah>[^<>\]]+)\]",
                            RegexOptions.Compiled);

        /// <summary>
        /// Unlike reSouborJednoduchy, this pattern excludes "|" from the name, so "[soubor:a|b]" is
        /// checked once by the composite pattern and not again under the name "a|b".
        /// </summary>
        protected static Regex revSouborJenoduchy =
            new Regex(@"\[((soubor|file):)(?<odkaz>[^<>\]\|]+)\]",
                            RegexOptions.Compiled);

        /// <summary>
        /// Only [soubor:...] and [file:...] references are checked, and nothing is formatted. Each
        /// name that IsFileExists rejects adds one message, and a name that appears twice is
        /// reported twice.
        /// </summary>
        public static ErrCol VerifySimpleRest(string text)
        {

            var errors = new ErrCol();
            var ret = text;

            // soubory
            foreach (Match m in reVSouborSlozeny.Matches(ret))
            {
                var odkaz = m.Groups["odkaz"].Value;
                if (!FileGallery.IsFileExists(odkaz))
                    errors.Add("V textu se odkazuje na neexistující soubor: {0}", odkaz);
            }

            foreach (Match m in revSouborJenoduchy.Matches(ret))
            {
                var odkaz = m.Groups["odkaz"].Value;
                if (!FileGallery.IsFileExists(odkaz))
                    errors.Add("V textu se odkazuje na neexistující soubor: {0}", odkaz);
            }

            return errors;
        }

        /// <summary>
        /// Runs the same two file checks as VerifySimpleRest; web links and markup are not checked.
        /// </summary>
        public static ErrCol VerifyRest(string text)
        {
            var errors = new ErrCol();
            var ret = text;

            // soubory
            foreach (Match m in reVSouborSlozeny.Matches(ret))
            {
                var odkaz = m.Groups["odkaz"].Value;
                if (!FileGallery.IsFileExists(odkaz))
                    errors.Add("V textu se odkazuje na neexistující soubor: {0}", odkaz);

            }


            foreach (Match m in revSouborJenoduchy.Matches(ret))
            {
                var odkaz = m.Groups["odkaz"].Value;
                if (!FileGallery.IsFileExists(odkaz))
                    errors.Add("V textu se odkazuje na neexistující soubor: {0}", odkaz);

            }

            return errors;
        }
        #endregion
    }
}
