/*
 * Parses an attribute string of comma-separated key:value pairs. The string may contain {field} or
 * {field:format} references and backslash escapes. Escapes are first coded to %n sequences, and
 * references are swapped for numbered {n} placeholders whose values come from a Replacer. The text
 * is then split into pairs, and codes are decoded, before placeholders are filled in. This order
 * keeps commas, colons or braces inside substituted values from affecting parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalviRen;

namespace Bet.AppBase.UI {
	public static class AttsUtils {
		public delegate string Replacer(string varName, string formatName);

        [HasTest("T2")]
		private static Regex reFields = new Regex(@"(?<var>{(?<pole>[^{}:]+)(:(?<format>[^{}:]+)){0,1}})", RegexOptions.Compiled);

		/// <summary>
		/// Matches placeholders produced by FindVariables, such as {0} or {12}.
		/// </summary>
		private static Regex reVars = new Regex(@"{\d+}", RegexOptions.Compiled);

		public static string GetVarValue(object dataItem, string fieldName, string format, Control c) {
			string result = null;
			try {
				// Wraps a lookup failure so the message names the field and the control type.
				result = Intro.Property(fieldName, dataItem);
			} catch(IntroException e) {
				throw new IntroException("{0} (field {1} in attribute atts, control {2})", e.Message, fieldName, c.GetType().Name);
			}
			return (result);
		}

        [HasTest("T7")]
		public static Dictionary<string, string> ParseDataAttributesWithReplace(string attValue, Replacer replacer, Control c) {
			// Null, empty or whitespace input yields null, not an empty dictionary.
			if(Strings.IsNullEmptyOrWhite(attValue)) return (null);
			string s = CodeEscapedChars(attValue);
			Dictionary<string, string> vars = FindVariables(ref s, replacer);
			Dictionary<string, string> result = ParseDataAttributesInner(s, c);
			foreach (string key in new List<string>(result.Keys)) {
				// dekodavat a dorucovat vars az nakonec, aby se pp v promenne nemohly objevit podivne znaky
				string val = DecodeAndUnescape(result[key]);
				// Placeholders with no entry in vars are left as they are. Example: "a:{x},
				// b:1\,2" with a replacer returning "v" becomes a = "v" and b = "1,2".
				val = reVars.Replace(val, delegate(Match m) {
					if(!vars.ContainsKey(m.Value)) return m.Value;
					return vars[m.Value];
				});
				result[key] = val;
			}
            return (result);
        }
		private static Dictionary<string, string> ParseDataAttributesInner(string attValue, Control c) {
			Dictionary<string, string> result = new Dictionary<string, string>();
			foreach (string s in Strings.SplitAndTrim(attValue, ",")) {
				string[] d = Strings.SplitAndTrim(s, ":");
				// Every comma-separated part must split into exactly two pieces with a non-empty
				// key; anything else throws IntroException. A repeated key makes Dictionary.Add
				// throw.
				if (d.Length != 2 || d[0].Trim() == "") {
					if (c != null) {
						throw new IntroException("Attribut *atts* ma chybne zadany obsah, chybna cast: {0} ({1} in {2})", s, c.GetType().Name, ControlUtils.AspContainer(c));
					} else {
						throw new IntroException("Attribut *atts* ma chybne zadany obsah, chybna cast: {0}", s);
					}
				}
				// Only keys are decoded here. Values stay coded until
				// ParseDataAttributesWithReplace decodes them and fills in placeholders.
				result.Add(DecodeAndUnescape(d[0]), d[1]);
			}
			return (result);
		}
		// ================== Implementace
		private static Dictionary<string, string> FindVariables(ref string s, Replacer replacer) {
			// Starts at -1 so the first placeholder issued is {0}.
			int counter = -1;
			Dictionary<string, string> vars = new Dictionary<string, string>();
			string oldS = s;
			s = reFields.Replace(s, delegate(Match m) {
				string pp;
				do {
					counter++;
					pp = "{" + counter + "}";
				} while(oldS.Contains(pp) || oldS.Contains("%5" + counter + "%6"));
				string vname = DecodeAndUnescape(m.Groups["pole"].Value);
				string format = DecodeAndUnescape(m.Groups["format"].Value);
				string value = replacer.Invoke(vname, format);
				vars.Add(pp, value);
				return pp;
			});
			return vars;
		}

		private static string CodeEscapedChars(string s) {
			if(s == null) return (null);
			// % is coded first so that literal percent signs cannot be confused with the codes
			// added next.
			s = s.Replace("%", "%1");
			s = s.Replace(@"\,", "%2");
			s = s.Replace(@"\\", "%3");
			s = s.Replace(@"\:", "%4");
			s = s.Replace(@"\{", "%5");
			s = s.Replace(@"\}", "%6");
			return (s);
		}
		private static string DecodeAndUnescape(string s) {
			if(s == null) return (null);
			// Decodes in reverse order, with %1 last, so "%16" from a literal "%6" comes back as
			// "%6" and not as "}".
			s = s.Replace("%6", "}");
			s = s.Replace("%5", "{");
			s = s.Replace("%4", ":");
			s = s.Replace("%3", @"\");
			s = s.Replace("%2", ",");
			s = s.Replace("%1", "%");
			return (s);
		}
	}


}
