/*
 * Builds notification emails from posted form values, either from a per-language text template or
 * as a fixed default layout. Templates hold Subject and Body texts whose {field} placeholders are
 * filled by FillString. VerifyString checks the same syntax ahead of time, which lets
 * EmailFormVerifier validate templates with identical rules. Posted values can also be stored as a
 * new item of a collection, and a helper detects HTML tags in text.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;
using System.Web;

using Bet.AppBase;
using GalviRen;

namespace Bet.JellyPot {
  public class EmailFormUtils {
    private EmailFormUtils () {
    }

    /// <summary>
    /// Shared with EmailFormVerifier so that verification checks the same template paths
    /// FormatEmail reads.
    /// </summary>
    internal static string SubjectPath(string path) {
      return path + "/Subject";
    }

    internal static string BodyPath(string path) {
      return path + "/Body";
    }

    /// <summary>
    /// With no template path, or when the template text exists neither in lang nor in the default
    /// language, the default mail from VychoziMail is returned. Otherwise the subject and body come
    /// from path/Subject and path/Body in the language where the template was found.
    /// </summary>
    public static Mail FormatEmail(Language lang,string path, EmailFormData values, Mail.Format format) {
      if (path == null || path == "") {
        // standard email
        return VychoziMail(values);
      }

      Mail m = new Mail();
      m.bodyFormat = format;

      // 1. subject
      string source = TextUtils.GetText(lang, path);
      if (source == null && lang != LangUtils.DefaultLang) {
        lang = LangUtils.DefaultLang;
        source = TextUtils.GetText(lang, path);
      }
      if (source == null) {
        return VychoziMail(values);
      }
      m.subject = FillString(TextUtils.GetText(lang, path + "/Subject"), values);

      // 2. message
      string  body = TextUtils.GetText(lang, path + "/Body");
      // The body's common indentation is removed before filling, so values inserted into
      // placeholders are not shifted by it.
      body = RemoveLeadingWhitespaces(body);
      m.body = FillString(body, values);

      AppendAtts(values, m);

      return m;
    }

    /// <summary>
    /// The subject combines the project name and server name. The body lists the current time,
    /// client IP and X-Forwarded-For header, a 60-dash separator, then one "key: value" line per
    /// posted field. It reads HttpContext.Current, so it needs a live request.
    /// </summary>
    public static Mail VychoziMail(EmailFormData values) {
      Mail m = new Mail();

      // 1. subject
      m.subject = string.Format(TextUtils.GetAdminText("Emails/Subject"), 
                                Glob.projectName, UrlUtils.UrlServerName());

      // 2. message
      StringBuilder s = new StringBuilder();
      string path = TextUtils.GetAdminText("Emails/Date");
      s.AppendFormat(path, DateTime.Now);
      s.Append(Environment.NewLine);
      s.AppendFormat("{1}: {2}{0}{3}: {4}", Environment.NewLine,
                     TextUtils.GetAdminText("Emails/IP"), HttpContext.Current.Request.UserHostAddress,
                     TextUtils.GetAdminText("Emails/XIP"), Conv.ToStringN(HttpContext.Current.Request.Headers["X-Forwarded-For"]));
      s.Append(Environment.NewLine);
      s.Append(Environment.NewLine);
      s.Append(Strings.Repeat("-", 60));
      s.Append(Environment.NewLine);
      s.Append(Environment.NewLine);

      foreach (string key in values) {
        s.AppendFormat("{0}: {1}{2}", key, values[key], Environment.NewLine);
      }

      m.body = s.ToString();

      AppendAtts(values, m);

      return m;
    }

    protected static void AppendAtts(EmailFormData values, Mail m) {
      EmailFormData.Attachment[] atts = values.GetAtts();
      if (atts != null) {
        foreach (EmailFormData.Attachment a in atts) {
          m.AddAttachment(a.fileName, a.fullLocalName, null);
        }
      }
    }

    [HasTest("T2")]
    public static string FillString(string s, EmailFormData values) {
      string text = reField.Replace(s, delegate(Match match) { 
        string var = match.Groups["var"].Value;
        string pref = match.Groups["pref"].Value;
        string post = match.Groups["post"].Value;
        if (pref.Length % 2 == 0) {
          return pref + var + post;
        } else {
          return pref.Substring(1) + values[var] + post.Substring(1);
        }
      }  );

      text = Regex.Replace(text, "{{", "{");
      text = Regex.Replace(text, "}}", "}");
      return text;

    }

    /// <summary>
    /// Each match must have equal brace parity on both sides, and an odd count must name a field in
    /// fieldNames. Matched braces and "{{"/"}}" are replaced by underscores of the same length, so
    /// any brace left afterwards is unmatched, and its index i still points into the original s for
    /// the error excerpt.
    /// </summary>
    public static ErrCol VerifyString(string s, string[] fieldNames, string tagName) {
      ErrCol errs = new ErrCol();

      string text = reField.Replace(s, delegate(Match match) {
        string var = match.Groups["var"].Value;
        string pref = match.Groups["pref"].Value;
        string post = match.Groups["post"].Value;

        if (pref.Length % 2 == post.Length % 2) {
          if (pref.Length % 2 == 1 && !Arr.Contains(fieldNames, match.Groups["var"].Value)) {
            errs.Add("Text *{0}* obsahuje odkaz na pole *{1}*, které není ve formuláři obsaženo.", tagName, match.Groups["var"].Value);
          }
        } else {
          errs.Add("Text *{0}* obsahuje obsahuje syntaktyckou chybu pobliz {1}.", tagName, pref + var + post);
        }
        return pref.Replace('{', '_') + var + post.Replace('}', '_');
      });

      text = Regex.Replace(text, "{{", "__");
      text = Regex.Replace(text, "}}", "__");
      int i = text.IndexOf('{');
      if (i != -1) {
        errs.Add("Text *{0}* obsahuje obsahuje syntaktyckou chybu (zavorka '{{') pobliz {1} (znak cislo {2}).", tagName, s.Substring(i,Math.Min(30,s.Length-i-1)), i);
      }
      i = text.IndexOf('}');
      if (i != -1) {
        errs.Add("Text *{0}* obsahuje obsahuje syntaktyckou chybu (zavorka '}}') pobliz {1} (znak cislo {2}).", tagName, s.Substring(i, Math.Min(30, s.Length - i-1)), i);
      }
      return errs;
    }

    [HasTest("T3")]
    public static string RemoveLeadingWhitespaces(string text) {
      int minWhites = int.MaxValue;
      string s = "";

      // Nalezeni minima z bilych znaku v ramci jednotlivych radku
      string[] lines = Strings.SplitToLines(text);
      foreach (string line in lines){
        Match m = reLeadingWhitespaces.Match(line);
        if (m.Success && m.Groups["nonwhite"].Value.Length > 0) {
          int whiteLen = m.Groups["white"].Value.Length;
          if (whiteLen < minWhites) {
            minWhites = whiteLen;
          }
        }
      }

      if (minWhites == int.MaxValue) {
        minWhites = 0;
      }

      // Odstraneni minimalniho zacatku radku ve vsech vtupnich radcich a ulozeni vysledku to do s
      for (int i = 0; i < lines.Length; i++) {
        Match m = reLeadingWhitespaces.Match(lines[i]);
        if (m.Success && m.Groups["nonwhite"].Value.Length == 0) {
          // v tomto radku jsou jen bile znaky
          s = s ?? "";
        } else {
          s += lines[i].Substring(minWhites);
        }
        if (i != lines.Length - 1 ) {
          s += Environment.NewLine;
        }
      }
      return s;
    }

    /// <summary>
    /// A posted key named treeParentId, in any letter case, is not stored as a field. It becomes
    /// the parent id for the new item, with -1 mapped to 0. Every other key is written as a field
    /// value in lang.
    /// </summary>
    public static Variable SaveToCollection(string colName, Language lang, EmailFormData values) {
      Collection col = Collection.GetEmpty(colName);
      Variable v = col.GetEmptyVariable(lang);
      int parentId = 0;

      foreach (string key in values) {
        if (Strings.Compare(key, "treeParentId", Case.Insenzitive)) {
          parentId = Conv.ToInt(values[key]);
          if (parentId == -1) {
            parentId = 0;
          }
        } else {
          v.SetFieldValue(lang, key, values[key]);
        }
      }
      col.Add(v, parentId);
      return v;
    }

    /// <summary>
    /// pref and post capture whole runs of braces, so parity decides between placeholder and
    /// escape.
    /// </summary>
    static Regex reField = new Regex(@"(?<pref>{+)(?<var>\w+)(?<post>}+)", RegexOptions.Compiled);
    /// <summary>
    /// Always matches a single line; an empty nonwhite group marks a line that is blank or
    /// whitespace-only.
    /// </summary>
    static Regex reLeadingWhitespaces = new Regex(@"^(?<white>\s*)(?<nonwhite>\S?).*$", RegexOptions.Compiled);

    static Regex htmlRegex = new Regex(@"</?\S+(\s+\S*)*/?>", RegexOptions.Compiled);

    [HasTest("T1")]
    public static bool ContainsHtmlTags(string s) {
      if (s == null) {
        return false;
      }
      MatchCollection matches = htmlRegex.Matches(s);
      return matches.Count > 0;
}
  }
}
