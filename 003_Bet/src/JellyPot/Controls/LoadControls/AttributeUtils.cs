/*
 * Fills attribute text with bound field values and parses lists like name:value,name:value into
 * dictionaries. First, backslash escapes are coded into %-sequences. Next, each {field} or
 * {field:format} is swapped for a numbered {n} placeholder whose value comes from a Replacer. Then
 * the coded text is split and decoded. Values are substituted only at the end, so commas, colons
 * and braces inside field values are never parsed or unescaped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI {
	/// <summary>
	/// Pomocna trida pro implementaci @data.attributes a dalsich podobnych veci. 
	/// Zahrnuje zpracovani dat ve formatu {tag1=value1,tag2=\{\\ \}:^2} (resp. {tag1=value1,tag2=\{%5 %6\}:^2}
	/// po kodovani speciallnich znaku pomoci CodeEscapedChars, 
	/// na data ve formatu dictionary(name,value)
	/// </summary>
	public static class AttributeUtils {

		/// <summary>
		/// Matches one variable, {field} or {field:format}; neither part may contain braces or
		/// colons, so escaped ones must already be coded.
		/// </summary>
		[HasTest("T2")]
		static Regex reFields= new Regex( @"(?<var>{(?<pole>[^{}:]+)(:(?<format>[^{}:]+)){0,1}})", RegexOptions.Compiled);
		static Regex reVars = new Regex( @"{\d+}", RegexOptions.Compiled );
		/// <summary>
		/// Maps a field name and a format, empty when none was given, to the text to insert, so the
		/// parsing code needs no control.
		/// </summary>
		delegate string Replacer(string varName, string formatName );

		/// <summary>
		/// Nahradi v retezci reprezentacni promenne ({field:format}) skutecnymi hodnotami
		/// </summary>
		/// <param name="s">Retezec, ve kterem se maji promenne vyhodnotit</param>
		/// <param name="c">Kontekst, ze ktereho se maji ziskat hodnoty promenne</param>
		/// <param name="attName">Jmeno atributu, pouzite v pripade chybovych hlasek</param>
		public static string ReplaceVariables(this IContainerable c, string s, string attName) {
			string res = ReplaceVariablesInner( s, (varName, formatName) => GetVarValue(c, varName, formatName, attName));
			return res;
		}


		public static Dictionary<string, string> ParseDataAttributesWithReplace(this IControlAttsAtts c){
			if( Strings.IsNullEmptyOrWhite( c.attributes ) )
				return null;
			Dictionary<string, string> res = ParseDataAttributesWithReplaceInner(c.attributes, (varName, formatName) => GetVarValue(c, varName, formatName, "attributes"), (System.Web.UI.Control)c);
			return res;
		}

		[HasTest("T3")]
		public static Dictionary<string, string> ParseDataAttributes(string attValue, System.Web.UI.Control c) {
			if( Strings.IsNullEmptyOrWhite( attValue ) )
				return null;
			String s= CodeEscapedChars( attValue );
			Dictionary<string, string> resDic = ParseDataAttributesInner(s, c);
			// Keys are copied first because writing to the dictionary while enumerating its Keys
			// would invalidate the enumerator.
			foreach (string key in new List<string>(resDic.Keys))
				resDic[key] = DecodeAndUnescape(resDic[key]);

			return resDic;
		}

		[HasTest("T61, T62, T63")]
		static string ReplaceVariablesInner(string r, Replacer replacer) {
			if( r == null )
				return null;
			string s = CodeEscapedChars(r);
			// Variables become {n} placeholders before decoding, so braces that were escaped
			// cannot be matched as variables.
			Dictionary<string, string> vars = FindVariables( ref s, replacer);
			s = DecodeAndUnescape(s);
			// Placeholders FindVariables did not create, such as a decoded \{0\}, stay as written;
			// the pass runs once, so a value containing {n} is not expanded again.
			string res = reVars.Replace(s, (m) => { 
				if( ! vars.ContainsKey(m.Value)) return m.Value;
				else return vars[m.Value]; });
			return res;
		}




		[HasTest("T7")]
		static Dictionary<string, string> ParseDataAttributesWithReplaceInner(string attValue, Replacer replacer, System.Web.UI.Control c) {
			if( Strings.IsNullEmptyOrWhite( attValue ) )
				return null;
			string s = CodeEscapedChars( attValue );
			Dictionary<string, string> vars = FindVariables( ref s, replacer);
			Dictionary<string, string> resDic = ParseDataAttributesInner(s, c);
			// Each value is decoded before placeholders are filled, so inserted field values are
			// never unescaped.
			foreach (string key in new List<string>(resDic.Keys)) {
				string s1 = DecodeAndUnescape(resDic[key]);
				s1 = reVars.Replace( s1, (m) => { 
						if( ! vars.ContainsKey(m.Value)) return m.Value;
						else return vars[m.Value]; });
				resDic[key] = s1;
			}
			return resDic;
		}
		static Dictionary<string, string> ParseDataAttributesInner(string attValue, System.Web.UI.Control c ){
			Dictionary<string, string> resDic = new Dictionary<string, string>();
			string[] atts = Strings.SplitAndTrim(attValue, ",");
			foreach (string att in atts) {
				string[] atv = Strings.SplitAndTrim(att, ":");
				// An entry needs exactly one unescaped colon and a non-empty name, so a:b:c or :x
				// fail; the message names the control when one is given.
				if (atv.Length != 2 || atv[0].Trim() == "") {
					if (c != null)
						throw new CmsArgumentException("Attribut *attributes* ma chybne zadany obsah, chybna cast: {0} ({1} in {2})", att, c.GetType().Name, c.AspContainer() );
					else
						throw new CmsArgumentException("Attribut *attributes* ma chybne zadany obsah, chybna cast: {0}", att);
				}
				// Only the name is decoded here and callers decode values; a repeated name makes
				// Dictionary.Add throw.
				resDic.Add(DecodeAndUnescape(atv[0]), atv[1]);
			}
			return resDic;
		}

		private static Dictionary<string, string> FindVariables(ref string s, Replacer replacer) {
			int counter = -1;
			Dictionary<string, string> vars = new Dictionary<string, string>();
			string oldS = s;
			// Each match takes the next free number, skipping any whose {n} or coded \{n\} form
			// (%5n%6) already occurs, so decoded literal text cannot pass for a placeholder.
			// Example: a:{x},b:\{0\} codes to a:{x},b:%50%6, 0 is skipped, {x} becomes {1}, and b
			// later decodes to a literal {0} that stays.
			s = reFields.Replace(s, delegate(Match m) {
				string varName, varNamePattern, fieldName, formatName, value;
				do { 
					varName = "{" + ++counter + "}";
					varNamePattern = "%5" + counter + "%6";
				} while (oldS.Contains(varName) || oldS.Contains(varNamePattern));
				
				fieldName = DecodeAndUnescape(m.Groups["pole"].Value);
				formatName = DecodeAndUnescape(m.Groups["format"].Value); 
				value = replacer(fieldName, formatName);
				vars.Add(varName, value);
				return varName; } );
			return vars;
		}


		static string CodeEscapedChars(String s) {
			if( s == null )
				return null;
			// % is coded first so existing percent signs cannot collide with the codes: 50%5
			// becomes 50%15, and decoding in reverse order, %1 last, restores 50%5.
			s = s.Replace("%", "%1");
			s = s.Replace(@"\,", "%2");
			s = s.Replace(@"\\", "%3");
			s = s.Replace(@"\:", "%4");
			s = s.Replace(@"\{", "%5");
			s = s.Replace(@"\}", "%6");
			return s;
		}

		static string DecodeAndUnescape(string s) {
			if( s == null )
				return null;
			s = s.Replace("%6", @"}");
			s = s.Replace("%5", @"{");
			s = s.Replace("%4", @":");
			s = s.Replace("%3", @"\");
			s = s.Replace("%2", @",");
			s = s.Replace("%1", @"%");
			return s;
		}

		static string GetVarValue(IContainerable c, string pole, String format, String attName) {
			String res = null;
			IField f;
			// Lookup and formatting errors are rethrown with the control type, its container and
			// the attribute name added.
			try {
				f = c.GetField(pole);
			} catch (CmsVariableNameException ex) {
				throw new CmsVariableNameException(ex, "{0} (Control {1} in {2}, atribut {3})",
					ex.Message, c.GetType().Name, c.AspContainer(), attName);
			}
			try {
				res = f.FormatedValue( LangControlUtils.GetLangForControl((System.Web.UI.Control)c), format );
			} catch (CmsFormatException e) {
				throw new CmsFormatException( e, "{0} (Control {1} in {2}, atribut {3})",
					e.Message, c.GetType().Name, c.AspContainer(), attName);
			}
			return res;
		}


		/// <summary>
		/// Resolves variables in each common attribute that is set, by the interfaces the control
		/// implements; null attributes stay null.
		/// </summary>
		public static void FillCommonAtts(this IControlAttsAtts c) {
			if( c is IHtmlControl ) {
				IHtmlControl c1 = (IHtmlControl)c;
				if( c1.Class != null)		c1.Class	= c.ReplaceVariables(c1.Class, "class");
				if( c1.style != null)		c1.style	= c.ReplaceVariables(c1.style, "style");
				if( c1.title != null)		c1.title	= c.ReplaceVariables(c1.title, "title");
			}
			if( c is IControlAttsEvents ){
				IControlAttsEvents c1 = (IControlAttsEvents)c;
				if( c1.onclick != null)		c1.onclick		= c.ReplaceVariables(c1.onclick, "onclick");
				if( c1.ondblclick != null)	c1.ondblclick	= c.ReplaceVariables(c1.ondblclick, "ondblclick");
				if( c1.onkeydown != null)	c1.onkeydown	= c.ReplaceVariables(c1.onkeydown, "onkeydown");
				if( c1.onkeypress != null)	c1.onkeypress	= c.ReplaceVariables(c1.onkeypress, "onkeypress");
				if( c1.onkeyup != null)		c1.onkeyup		= c.ReplaceVariables(c1.onkeyup, "onkeyup");
				if( c1.onmousedown != null)	c1.onmousedown	= c.ReplaceVariables(c1.onmousedown, "onmousedown");
				if( c1.onmousemove != null)	c1.onmousemove	= c.ReplaceVariables(c1.onmousemove, "onmousemove");
				if( c1.onmouseout != null)	c1.onmouseout	= c.ReplaceVariables(c1.onmouseout, "onmouseout");
				if( c1.onmouseover != null)	c1.onmouseover	= c.ReplaceVariables(c1.onmouseover, "onmouseover");
				if( c1.onmouseup != null)	c1.onmouseup	= c.ReplaceVariables(c1.onmouseup, "onmouseup");
			}
			if (c is IControlAttsIdForClient) {
				IControlAttsIdForClient c1 = (IControlAttsIdForClient)c;
				if (c1.idForClient != null) {
					c1.idForClient = c.ReplaceVariables(c1.idForClient, "idForClient");

					// The resolved client id also becomes the server ID, and writeID is turned on.
					c1.ID = c1.idForClient;
					c1.writeID = true;
				}
			}
			if( c is A ){
				A c1 = (A)c;
				if (c1.href != null)		c1.href			= c.ReplaceVariables(c1.href, "href");
				if (c1.name != null)		c1.name			= c.ReplaceVariables(c1.name, "name");
			}
		}

	}
}
