/*
 * Turns a string into a single-quoted JavaScript literal or a double-quoted JSON literal using
 * chained Replace calls. Code and CodeJson ignore compress, sortKeys and level, because a string
 * literal has no layout to vary.
 */
using GalviRen;
using System;


namespace Bet.AppBase.UI
{
    public abstract partial class JsValue
    {


        internal class JsoStringValueNew : JsValue
        {


            protected string value { get; set; }


            public JsoStringValueNew(string s)
            {
                value = s;
            }


            protected internal override string Code(bool compress, bool sortKeys, int level)
            {
                return CodeValue(value);
            }


            protected internal override string CodeJson(bool compress, bool sortKeys, int level)
            {
                return CodeValueJson(value);
            }


            [GalviRen.HasTest("TString")]
            internal static string CodeValue(string v)
            {
                if (v == null)
                {
                    return "undefined";
                }
                // If backslashes were doubled after the other escapes, the backslashes those
                // escapes insert would be doubled again, so a tab would come out as \\t. "</"
                // becomes "<\/" so that the literal cannot close a script element when the code is
                // embedded in HTML.
                string s = v;
                // ZNAMÉNKO (\) musí být nutně vyescapováno jako první.
                s = s.Replace(@"\", @"\\").Replace("'", @"\'").Replace("\r\n", @"\n").Replace("\r", @"\n").Replace("\n", @"\n").Replace("\t", @"\t").Replace("\f", @"\f").Replace("\b", @"\b").Replace("</", @"<\/");
                return "'" + s + "'";
            }


            [GalviRen.HasTest("TStringJson")]
            internal static string CodeValueJson(string v)
            {
                if (v == null)
                {
                    return "null";
                }
                string s = v;
                s = s.Replace(@"\", @"\\");
                // Double quotes are escaped because they delimit the JSON literal; single quotes
                // pass through unchanged here.
                s = s.Replace("\"", @"\""");
                // CRLF must be replaced before a lone CR, so "a\r\nb" yields a\nb with one escape
                // instead of two.
                s = s.Replace("\r\n", @"\n").Replace("\r", @"\n").Replace("\n", @"\n");
                s = s.Replace("\t", @"\t");
                s = s.Replace("\f", @"\f");
                s = s.Replace("\b", @"\b");
                return "\"" + s + "\"";
            }


        }


    }
}
