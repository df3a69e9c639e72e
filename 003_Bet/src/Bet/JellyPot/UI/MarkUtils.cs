/*
 * Checks and parses a markInfo attribute value: comma-separated parts, each listing CSS class
 * names, optionally followed by by and a mark kind (page, pageGroup, virtualGroup with a name,
 * varGroup, var). Valide and Parse share the tokeniser. Valide then collects messages through
 * ValidateInner, while Parse builds one MarkInfo per part at the same index. The two paths run
 * independently, so Parse does not reject what Valide reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using GalviRen;


namespace Bet.JellyPot.UI
{
	public static class MarkUtils
	{
		/// <summary>
		/// Any whitespace run, tabs included, collapses to one space before a part is split.
		/// </summary>
		static readonly Regex reWhitespaces = new Regex(@"\s+", RegexOptions.Compiled);

		public enum MarkType
		{
			None,
			byPage,
			byPageGroup,
			byVirtualGroup,
			byVarGroup,
			byVar
		}

		/// <summary>
		/// classNames and vitualGroupName are null for MarkType.None, and vitualGroupName is filled
		/// only for byVirtualGroup.
		/// </summary>
		public class MarkInfo
		{
			public MarkType markType { get; protected set; }
			public string[] classNames { get; protected set; }
			public string vitualGroupName { get; protected set; }

			public MarkInfo(MarkType markType, string[] classNames, string vitualGroupName) {
				this.markType = markType;
				this.classNames = classNames;
				this.vitualGroupName = vitualGroupName;
			}

			public MarkInfo(MarkType markType, string[] classNames) {
				this.markType = markType;
				this.classNames = classNames;
				this.vitualGroupName = null;
			}
		}

		public class MarkValidateResult
		{
			public bool isValid { get; protected set; }
			public string[] errMsgs { get; protected set; }

			public MarkValidateResult(bool isValid, string[] errMsgs) {
				this.isValid = isValid;
				this.errMsgs = errMsgs;
			}
		}
		#region private
		/// <summary>
		/// Returns one token array per comma-separated part from Strings.SplitAndTrim, split on
		/// single spaces; for example a part "a  b by page" gives [a, b, by, page].
		/// </summary>
		static string[][] GetTokens(string s) {
			string[] c = Strings.SplitAndTrim(s, ",");
			string[][] tokensPerClass = new string[c.Length][];
			for(int i = 0; i < c.Length; i++) {
				c[i] = reWhitespaces.Replace(c[i], " ");
				tokensPerClass[i] = c[i].Split(' ');
			}
			return tokensPerClass;
		}

		/// <summary>
		/// Returns the index of the first token exactly equal to "by" (case-sensitive), or -1.
		/// </summary>
		static int GetByKeywordIndex(string[] tokenizedMarkInfo) {
			for(int i = 0; i < tokenizedMarkInfo.Length; i++) {
				if(tokenizedMarkInfo[i].Equals("by")) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Messages are numbered by part, starting from 1. A part without by only needs a non-empty
		/// first token. After by the keyword must be one of five; virtualGroup needs exactly one
		/// following name and the others need nothing more. For example, "x by virtualGroup g" has
		/// by at index 1 and length 4 = 1 + 3. Returns null rather than an empty array when all
		/// parts pass.
		/// </summary>
		static string[] ValidateInner(string[][] tokens) {
			List<string> errMsgs = new List<string>();
			for(int i = 0; i < tokens.GetLength(0); i++) {
				int byIdx = GetByKeywordIndex(tokens[i]);
				if(byIdx == -1) {
					if(tokens[i][0].Length < 1) {
						errMsgs.Add(String.Format("markInfo c.{0}: Není uveden název css třídy pro označování.", i + 1));
					}
				}
				else if(byIdx > 0) {
					if(tokens[i].Length == byIdx + 1 || !new[] { "page", "pageGroup", "varGroup", "var", "virtualGroup" }.Contains(tokens[i][byIdx + 1])) {
						errMsgs.Add(String.Format("markInfo c.{0}: Za klíčovým slovem *by* musí následovat *page*, *pageGroup*, *virtualGroup*, *varGroup* nebo *var*.", i + 1));
					}
					else if(Strings.Compare(tokens[i][byIdx + 1], "virtualGroup") && tokens[i].Length == byIdx + 2) {
						errMsgs.Add(String.Format("markInfo c.{0}: Za klíčovým slovem *by virtualGroup* musí být uveden název virtuální skupiny.", i + 1));
					}
					else if(Strings.Compare(tokens[i][byIdx + 1], "virtualGroup") && tokens[i].Length > byIdx + 3) {
						errMsgs.Add(String.Format("markInfo c.{0}: Neočekávaný název třídy za frází *by virtualGroup {1}*.", i + 1, tokens[i][byIdx + 2]));
					}
					else if(new[] { "page", "pageGroup", "varGroup", "var" }.Contains(tokens[i][byIdx + 1]) && tokens[i].Length != byIdx + 2) {
						errMsgs.Add(String.Format("markInfo c.{0}: Neočekávaný název třídy za klíčovými slovy *by {1}*.", i + 1, tokens[i][byIdx + 1]));
					}
				}
			}
			return errMsgs.Count() == 0 ? null : errMsgs.ToArray();
		}

		/// <summary>
		/// Without by, or with by at index 0, all tokens become class names under byPage. Otherwise
		/// the tokens before by are the classes and the keyword sets the type. Extra trailing
		/// tokens are dropped, and an unknown keyword, a trailing by or virtualGroup without a name
		/// give MarkType.None. Example: "a b by varGroup" yields byVarGroup with [a, b].
		/// </summary>
		static MarkInfo[] GetMarkInfos(string[][] tokens) {
			MarkInfo[] mis = new MarkInfo[tokens.GetLength(0)];
			for(int i = 0; i < tokens.GetLength(0); i++) {
				if(tokens[i].Length == 0 || string.Equals(tokens[i][0], "")) {
					mis[i] = new MarkInfo(MarkType.None, null);
				}
				else {
					int byIdx = GetByKeywordIndex(tokens[i]);
					if(byIdx < 1) {
						mis[i] = new MarkInfo(MarkType.byPage, tokens[i]);
					}
					else if(byIdx + 1 == tokens[i].Length) {
						mis[i] = new MarkInfo(MarkType.None, null);
					}
					else {
						switch(tokens[i][byIdx + 1]) {
							case "page":
								mis[i] = new MarkInfo(MarkType.byPage, tokens[i].Take(byIdx).ToArray());
								break;
							case "pageGroup":
								mis[i] = new MarkInfo(MarkType.byPageGroup, tokens[i].Take(byIdx).ToArray());
								break;
							case "virtualGroup":
								if(tokens[i].Length >= byIdx + 3) {
									mis[i] = new MarkInfo(MarkType.byVirtualGroup, tokens[i].Take(byIdx).ToArray(), tokens[i][byIdx + 2]);
								}
								else {
									mis[i] = new MarkInfo(MarkType.None, null);
								}
								break;
							case "varGroup":
								mis[i] = new MarkInfo(MarkType.byVarGroup, tokens[i].Take(byIdx).ToArray());
								break;
							case "var":
								mis[i] = new MarkInfo(MarkType.byVar, tokens[i].Take(byIdx).ToArray());
								break;
							default:
								mis[i] = new MarkInfo(MarkType.None, null);
								break;
						}
					}
				}
			}
			return mis;
		}
		#endregion

		/// <summary>
		/// Zkontroluje, zda je správně zapsaný markInfo.
		/// </summary>
		/// <param name="s">hodnota atributu markInfo</param>
		/// <returns>MarkValidateResult.isValid == true, pokud je validní. V opačném případě MarkValidateResult.errMsgs obsahuje chybové zprávy.</returns>
		[HasTest("T1")]
		public static MarkValidateResult Valide(string s) {
			if(s == null)
				throw new ArgumentNullException("s");
			string[][] tokens = GetTokens(s);
			string[] errMsgs = ValidateInner(tokens);
			// A failed check always carries the messages; a valid result has null errMsgs.
			if(errMsgs != null)
				return new MarkValidateResult(false, errMsgs);
			return new MarkValidateResult(true, null);
		}

		/// <summary>
		/// Zparsuje markInfo a vrátí pole použitých tříd.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		[HasTest("T2")]
		public static MarkInfo[] Parse(string s) {
			if(s == null)
				throw new ArgumentNullException("s");
			string[][] tokens = GetTokens(s);
			MarkInfo[] mks = GetMarkInfos(tokens);
			return mks;
		}
	}
}
