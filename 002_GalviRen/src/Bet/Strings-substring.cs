using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;

namespace GalviRen
{
	public static partial class Strings
	{
		private static Regex reWhiteSpaces = new Regex(@"\s", RegexOptions.Compiled);

		/// <summary>
		/// Returns a new string that is a substring of this string (from startIndex to endIndex).
		/// Create string is wide or narrow.
		/// </summary>
		/// <param name="text">This string</param>
		/// <param name="startIndex">The starting position. Can be negative number (index=this.Length + index) or number pass zero (returns empty string).</param>
		/// <param name="endIndex">The final position or negative number. When it is negative then result is this.Length + endIndex.</param>
		/// <returns>
		/// A new string that is equivalent to the specified substring of this string.
		/// </returns>
		[HasTest("T1")]
		public static string Substring_ext(this string text, int startIndex, int endIndex = 0)
		{
			string s = null;
			if (text != null)
			{
				if (startIndex < 0)
					startIndex = text.Length + startIndex;
				if (endIndex <= 0)
					endIndex = text.Length + endIndex;

				// prepocet na hranici intervalu
				startIndex = startIndex.MoveToInterval(0, text.Length);
				endIndex = endIndex.MoveToInterval(startIndex, text.Length);

				s = text.Substring(startIndex, endIndex - startIndex);
			}
			return s;
		}

		public static bool Contains(this string text, string value, Case c)
		{
			if (c == Case.Senzitive)
				return text.Contains(value);
			if (c == Case.Insenzitive)
				return text.IndexOf(value, StringComparison.InvariantCultureIgnoreCase) >= 0;
			throw new WrongImplementationException();
		}

		/// <summary>
		/// Indicates whether this string starts with the specified string (case insensitive).
		/// </summary>
		/// <param name="text"></param>
		/// <param name="startingString"></param>
		/// <returns>
		/// true if this string starts with the startingString parameter, or if startingString is the empty string (""); otherwise, false.
		/// </returns>
		[HasTest("T3")]
		public static bool StartsWith_ext(this string text, string startingString)
		{
			return StartsWith_ext(text, startingString, Case.Insenzitive);
		}

		public static bool StartsWith_ext(this string text, string startingString, Case c)
		{
			bool r = false;
			if (text != null && startingString != null)
			{
				if (string.Compare(text.Substring_ext(0, startingString.Length), startingString, c) == 0)
					r = true;
			}
			return r;
		}

		/// <summary>
		/// Indicates whether this string ends with the specified string (case insensitive).
		/// </summary>
		/// <param name="text"></param>
		/// <param name="endingString"></param>
		/// <returns>if the suffix parameter matches the ending characters of this string, or if suffix is the empty string (""); otherwise, false.</returns>
		[HasTest("T8")]
		public static bool EndsWith_ext(this string text, string endingString)
		{
			return EndsWith_ext(text, endingString, Case.Insenzitive);
		}

		public static bool EndsWith_ext(this string text, string endingString, Case c)
		{
			bool r = false;
			if (text != null && endingString != null)
			{
				if (string.Compare(text.Substring_ext(-1 * endingString.Length, 0), endingString, c) == 0)
					r = true;
			}
			return r;
		}

		/// <summary>
		/// If string begind with prefix then remove it and return resulting substring.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="prefix"></param>
		/// <param name="c"></param>
		/// <returns></returns>
		/// <remarks>
		/// Motto: If you can't match then don't destroy.
		/// </remarks>
		[HasTest("T6")]
		public static string RemovePrefix(this string s, string prefix, Case c)
		{
			if (prefix == null || prefix == "" || s == null || s == "" || s.Length < prefix.Length)
				return s;

			if (string.Compare(s.Substring(0, prefix.Length), prefix, c) == 0)
				return s.Substring(prefix.Length, s.Length - prefix.Length);
			else
				return s;
		}

		public static string RemovePrefix(this string s, string prefix)
		{
			return s.RemovePrefix(prefix, Case.Insenzitive);
		}

		/// <summary>
		/// If string begind with prefix then replace it with new prefix and return resulting string.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="prefix"></param>
		/// <param name="newPrefix"></param>
		/// <param name="c"></param>
		/// <returns></returns>
		/// <remarks>
		/// Motto: If you can't match then don't destroy.
		/// </remarks>
		[HasTest("T12")]
		public static string ReplacePrefix(this string s, string prefix, string newPrefix, Case c)
		{
			if (prefix == null || prefix == "" || s == null || s == "" || s.Length < prefix.Length)
				return s;

			if (string.Compare(s.Substring(0, prefix.Length), prefix, c) == 0)
			{
				if (newPrefix == null)
					newPrefix = "";
				return newPrefix + s.Substring(prefix.Length, s.Length - prefix.Length);
			}
			else
			{
				return s;
			}
		}

		public static string ReplacePrefix(this string s, string prefix, string newPrefix)
		{
			return s.ReplacePrefix(prefix, newPrefix, Case.Insenzitive);
		}

		/// <summary>
		/// If string ends with suffix then remove it and return resulting prefix.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="suffix"></param>
		/// <param name="c"></param>
		/// <returns></returns>
		/// <remarks>
		/// Motto: If you can't match then don't destroy.
		/// </remarks>
		[HasTest("T13")]
		public static string RemoveSuffix(this string s, string suffix, Case c)
		{
			if (suffix == null || suffix == "" || s == null || s == "" || s.Length < suffix.Length)
				return s;

			if (string.Compare(s.Substring(s.Length - suffix.Length, suffix.Length), suffix, c) == 0)
				return s.Substring(0, s.Length - suffix.Length);
			else
				return s;
		}

		public static string RemoveSuffix(this string s, string suffix)
		{
			return s.RemoveSuffix(suffix, Case.Insenzitive);
		}

		/// <summary>
		/// If string ends with suffix then replace it with new suffix and return resulting string.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="suffix"></param>
		/// <param name="newSuffix"></param>
		/// <param name="c"></param>
		/// <returns></returns>
		/// <remarks>
		/// Motto: If you can't match then don't destroy.
		/// </remarks>
		[HasTest("T14")]
		public static string ReplaceSuffix(this string s, string suffix, string newSuffix, Case c)
		{
			if (suffix == null || suffix == "" || s == null || s == "" || s.Length < suffix.Length)
				return s;

			if (string.Compare(s.Substring(s.Length - suffix.Length, suffix.Length), suffix, c) == 0)
			{
				if (newSuffix == null)
					newSuffix = "";
				return s.Substring(0, s.Length - suffix.Length) + newSuffix;
			}
			else
			{
				return s;
			}

		}

		public static string ReplaceSuffix(this string s, string suffix, string newSuffix)
		{
			return s.ReplaceSuffix(suffix, newSuffix, Case.Insenzitive);
		}

		/// <summary>
		/// Removes all whitespace characters from the string.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		[HasTest("TRemoveWhitespaces")]
		public static string RemoveWhitespaces(this string s)
		{
			if (s == null) return null;
			return reWhiteSpaces.Replace(s, "");
		}

		/// <summary>
		/// Remove leading white area. Non space whitespaces can be putted on start of paragraph/line using {sp} marker. When it is a part of start (at the beging) then it is replaced with one space.
		/// </summary>
		/// <param name="s">The input string.</param>
		/// <returns>Formatted string.</returns>
		public static string RemoveLeadingWhiteArea(this string s)
		{
			string[] lines = s.SplitToLines();
			return Join(Environment.NewLine, lines.Select(i => i.TrimStart()).ToArray()).Replace("{sp}", " ");
		}

		/// <summary>
		/// Removes all string from the last whitespace to the end (if string is longer than limit).
		/// </summary>
		/// <param name="s"></param>
		/// <param name="limit"></param>
		/// <returns></returns>
		public static string Shorten(string s, int limit)
		{
			return Shorten(s, limit, "");
		}

		/// <summary>
		/// Removes all string from the last whitespace to the end (if string is longer than limit).
		/// </summary>
		/// <param name="s"></param>
		/// <param name="limit"></param>
		/// <param name="suffix"></param>
		/// <returns></returns>
		[HasTest("TShorten")]
		public static string Shorten(string s, int limit, string suffix)
		{
			if (suffix == null)
				suffix = "";

			if (limit <= 0)
				throw new System.ArgumentException("Limit must be positive number.", "limit");
			if (limit <= suffix.Length)
				throw new System.ArgumentException("Limit must be greater then suffix length.", "limit");
			if (s == null || s.Length <= limit)
				return s;
			else
			{
				s = s.Substring(0, limit - suffix.Length);
				int li = s.LastIndexOf(" ");
				if (li > 1)
					s = s.Substring(0, li).TrimEnd() + suffix;
				else s += suffix;
				return s;
			}
		}

		/// <summary>
		/// Splits string by separator string to an array of strings.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="separator"></param>
		/// <returns></returns>
		[HasTest("T4")]
		public static string[] Split_ext(this string text, string separator)
		{
			List<string> l = BaseSplit<string>(text, separator, false, 0, StringSplitter);
			if (l == null) return null;
			else return l.ToArray();
		}

		[HasTest("T24")]
		public static string[] SplitByFirst(this string text, string separator)
		{
			List<string> l = BaseSplit<string>(text, separator, false, 1, StringSplitter);
			if (l == null) return null;
			else return l.ToArray();
		}

		[HasTest("T26")]
		public static string[] SplitByLast(this string text, string separator)
		{
			if (separator.IsNullOrEmpty())
				throw new ArgumentException("Separator cannot be null or empty.");
			if (text == null) return null;
			int dotPosition = text.LastIndexOf(separator);
			if (dotPosition == -1)
				return new string[] { text };
			else
			{
				string left = (dotPosition == 0) ? "" : text.Substring_ext(0, dotPosition);
				string right = text.Substring_ext(dotPosition + separator.Length, 0);

				return new string[] { left, right };
			}
		}

		public static string[] Split_ext(this string text, string separator, int count)
		{
			List<string> l = BaseSplit<string>(text, separator, false, count, StringSplitter);
			if (l == null) return null;
			else return l.ToArray();
		}

		/// <summary>
		/// Splits string by separator and all items are trimmed and then is returned as array.
		/// </summary>
		/// <param name="text">A text to split.</param>
		/// <param name="separator">Separator.</param>
		/// <returns>An array of strings or strings.</returns>
		[HasTest("T9")]
		public static string[] SplitAndTrim(this string text, string separator)
		{
			List<string> l = BaseSplit<string>(text, separator, false, 0, TrimSplitter);
			if (l == null) return null;
			else return l.ToArray();
		}

		/// <summary>
		/// Splits string by separator and all items are trimmed and then is returned as array with maximum count items.
		/// </summary>
		/// <param name="text">A text to split.</param>
		/// <param name="separator">Separator.</param>
		/// <param name="count">Maximum number of items in returned array. When 0 then no count checking is performed.</param>
		/// <returns>An array of strings or strings.</returns>
		public static string[] SplitAndTrim(this string text, string separator, int count)
		{
			List<string> l = BaseSplit<string>(text, separator, false, count, TrimSplitter);
			if (l == null) return null;
			else return l.ToArray();
		}

		/// <summary>
		/// Splits string by separator one time and all items are trimmed and then is returned as array.
		/// </summary>
		/// <param name="text">A text to split.</param>
		/// <param name="separator">Separator.</param>
		/// <returns>An array of strings or strings.</returns>
		public static string[] SplitByFirstAndTrim(this string text, string separator)
		{
			List<string> l = BaseSplit<string>(text, separator, false, 1, TrimSplitter);
			if (l == null) return null;
			else return l.ToArray();
		}

		[HasTest("T21")]
		public static string[] SplitToWords(this string text)
		{
			if (text == null)
				return null;
			return text.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
		}

		[HasTest("T7")]
		public static int[] SplitToInt(this string text, string separator)
		{
			List<int> l = BaseSplit<int>(text, separator, true, 0, IntSplitter);
			if (l == null) return null;
			else return l.ToArray();
		}

		[HasTest("T10")]
		public static long[] SplitToLong(this string text, string separator)
		{
			List<long> l = BaseSplit<long>(text, separator, true, 0, LongSplitter);
			if (l == null) return null;
			else return l.ToArray();
		}

		private delegate void Splitter<T>(List<T> al, string text);

		private static void StringSplitter(List<string> al, string t)
		{
			al.Add(t);
		}

		private static void IntSplitter(List<int> al, string t)
		{
			al.Add(Conv.ToInt(t));
		}

		private static void LongSplitter(List<long> al, string t)
		{
			al.Add(Conv.ToLong(t));
		}

		private static void TrimSplitter(List<string> al, string t)
		{
			al.Add(t.Trim());
		}

		private static List<T> BaseSplit<T>(string text, string separator, bool prazdno, int count, Splitter<T> splitter)
		{
			if (separator == null || separator == "")
				throw new System.ArgumentException("Separator cannot be null or empty.");
			if (splitter == null)
				throw new ArgumentNullException("splitter", "Splitter cannot be null.");

			if (text == null)
				return null;

			if (prazdno == true && text == "")
				return new List<T>();

			List<T> l = new List<T>();
			int lastPrefixEnd = 0;
			for (int d = text.IndexOf(separator); d > -1 && (l.Count < count || count == 0); d = text.IndexOf(separator, lastPrefixEnd))
			{
				string prefix = "";
				if (lastPrefixEnd != d)
				{
					prefix = text.Substring_ext(lastPrefixEnd, d);
				}
				splitter(l, prefix);
				lastPrefixEnd = d + separator.Length;
			}
			splitter(l, text.Substring_ext(lastPrefixEnd, 0));
			return l;
		}

		/// <summary>
		/// Spoji zadanou kolekci retezcu stringem delimiter.
		/// </summary>
		/// <param name="separator"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		[HasTest("T111")]
		public static string Join(string separator, IEnumerable<string> value)
		{
			return string.Join(separator, value);
		}

		public static string Join(string separator, IEnumerable<int> value)
		{
			return string.Join(separator, value.Select(i => i.ToString()));
		}

		public static string Join(string separator, IEnumerable<long> value)
		{
			return string.Join(separator, value.Select(i => i.ToString()));
		}

		public static string Join(string separator, IEnumerable<decimal> value)
		{
			return string.Join(separator, value.Select(i => i.ToString()));
		}

		/// <summary>
		/// Spoji zadanou kolekci retezcu stringem delimiter.
		/// ie["a","b",""] -> "a/b"
		/// </summary>
		/// <param name="separator"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		[HasTest("T112")]
		public static string JoinNonEmpty(string separator, IEnumerable<string> value)
		{
			return string.Join(separator, value.Where(s => s.NotNullOrEmpty()));
		}

		/// <summary>
		/// Spoji zadanou kolekci retezcu stringem delimiter.
		/// </summary>
		/// <param name="separator"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		[HasTest("T113")]
		public static string JoinNonWhite(string separator, IEnumerable<string> value)
		{
			return string.Join(separator, value.Where(s => s.NotNullEmptyOrWhite()).Select(s => s.Trim()));
		}

		public static string JoinToLines(IEnumerable<string> value)
		{
			return string.Join(Environment.NewLine, value);
		}

		public static string JoinToLines(IEnumerable<int> value)
		{
			return string.Join(Environment.NewLine, value.Select(i => i.ToString()));
		}

		public static string JoinToLines(IEnumerable<long> value)
		{
			return string.Join(Environment.NewLine, value.Select(i => i.ToString()));
		}


		public static int LineNumber(this string text, int idx)
		{
			if (idx == 0) return 1;
			Regex re = new Regex(@"\n", RegexOptions.Multiline | RegexOptions.Compiled);
			MatchCollection mc = re.Matches(text.Substring_ext(0, idx));
			return mc.Count + 1;
		}

		[HasTest("TSplitToLines")]
		public static string[] SplitToLines(this string text)
		{
			if (text == null)
				return null;
			return text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
		}

		/// <summary>
		/// Nahradi v zadanem retezci substringue odpovidajici zadane regularnim vyrazu ve skupine groupName za substring newValue.
		/// </summary>
		/// <param name="inputString">Retezec, ve kterem se bude hledat substring ke zmene.</param>
		/// <param name="re">Regularni vyraz.</param>
		/// <param name="groupName">Nazev skupiny v regularnim vyrazu.</param>
		/// <param name="newValue">Zmeneny substring.</param>
		/// <returns>Vraci vstupni retezec s nahrazenym substringem.</returns>
		public static string Replace_ext(this string inputString, Regex re, string groupName, string newValue)
		{
			string outputString = inputString;
			Group g = re.Match(inputString).Groups[groupName];
			if (g.Success)
			{
				outputString = outputString.Substring(0, g.Index) + newValue + outputString.Substring_ext(g.Index + g.Length, 0);
			}
			return outputString;
		}

		/// <summary>
		/// Replace_ext part of string with new value.
		/// </summary>
		/// <param name="inputString"></param>
		/// <param name="index"></param>
		/// <param name="length"></param>
		/// <param name="newValue"></param>
		/// <returns></returns>
		[HasTest("T5")]
		public static string Replace_ext(this string inputString, int index, int length, string newValue)
		{
			if (inputString == null || index < 0 || length < 1)
				return inputString;
			if (newValue == null)
				newValue = "";
			string ret = inputString;
			if (index == 0)
			{
				ret = newValue + ret.Substring_ext(index + length, 0);
			}
			else
			{
				ret = ret.Substring(0, index) + newValue + ret.Substring_ext(index + length, 0);
			}

			return ret;
		}

		/// <summary>
		/// Porovna dva stringy jako string.Compare, ale vraci true/false podle toho, jesli jsou rovny nebo ne.
		/// </summary>
		/// <param name="s1">String 1.</param>
		/// <param name="s2">String 2.</param>
		/// <param name="c">Case int?ve</param>
		/// <returns></returns>
		[HasTest("T_Compare")]
		public static bool Compare(this string s1, string s2, Case c)
		{
			return string.Compare(s1, s2, c) == 0;
		}

		/// <summary>
		/// Porovna dva stringy jako string.Compare v nesenzitivnim rezimu, ale vraci true/false podle toho, jesli jsou rovny nebo ne.
		/// </summary>
		/// <param name="s1">String 1.</param>
		/// <param name="s2">String 2.</param>
		/// <returns></returns>
		public static bool Compare(this string s1, string s2)
		{
			return string.Compare(s1, s2, true) == 0;
		}

		/// <summary>
		/// Vrati prvni ne-null retezec ze seznamu. Pokud je null vrati null.
		/// </summary>
		/// <param name="strings"></param>
		/// <returns></returns>
		[HasTest("T15")]
		public static string Coalesce(params string[] strings)
		{
			if (strings == null)
				return null;
			foreach (var s in strings)
			{
				if (s != null)
					return s;
			}
			return null;
		}

		/// <summary>
		/// Vrati prvni retezec dluhy aspon jeden znak. Pokud takovy neni, vraci prazdny retezec.
		/// </summary>
		/// <param name="strings"></param>
		/// <returns></returns>
		[HasTest("T16")]
		public static string CoalesceEmpty(params string[] strings)
		{
			if (strings == null)
				return "";
			foreach (var s in strings)
			{
				if (s != null && s != "")
					return s;
			}
			return "";
		}

		/// <summary>
		/// Zarovna object do leve strany retezce zadane delky. Pokud je retezec delsi, pak doleva zarovna maximalne odando retezec.
		/// </summary>
		/// <param name="s">zarovnavany retezec</param>
		/// <returns></returns>
		[HasTest("T17")]
		public static string AlignLeft(this string s, int length)
		{
			return AlignLeft(s, length, ' ');
		}

		/// <summary>
		/// Zarovna object do leve strany retezce zadane delky. Pokud je retezec delsi, pak doleva zarovna maximalne odando retezec.
		/// </summary>
		/// <param name="s">zarovnavany retezec</param>
		/// <param name="padchar">Znak, ktery doplni string do zadane delky</param>
		/// <returns></returns>
		public static string AlignLeft(this string s, int length, char padChar)
		{
			if (length < 0) throw new System.ArgumentException("Length of string must be non-negative number.", "lenght");

			if (s == null) s = "";

			if (s.Length > length) s = s.Substring(0, length);

			s = s.PadRight(length, padChar);

			return s;
		}

		/// <summary>
		/// Zarovna vstup do prave strany retezce zadane delky. Pokud je retezec delsi, pak doleva zarovna maximalne odando retezec.
		/// </summary>
		/// <param name="s">zarovnavany retezec</param>
		/// <param name="length">Pozadavana delka retezce</param>
		/// <returns></returns>
		[HasTest("T18")]
		public static string AlignRight(this string s, int length)
		{
			return AlignRight(s, length, ' ');
		}

		/// <summary>
		/// Zarovna vstup do prave strany retezce zadane delky. Pokud je retezec delsi, pak doleva zarovna maximalne odando retezec.
		/// </summary>
		/// <param name="s">zarovnavany retezec</param>
		/// <param name="length">Pozadavana delka retezce</param>
		/// <param name="padChar">Znak, ktery doplni string do zadane delky</param>
		/// <returns></returns>
		public static string AlignRight(this string s, int length, char padChar)
		{
			if (length < 0) throw new System.ArgumentException("Length of string must be non-negative number.", "lenght");

			if (s == null) s = "";

			if (s.Length > length) s = s.Substring(0, length);

			s = s.PadLeft(length, padChar);

			return s;
		}

		/// <summary>
		/// Nahradi first character to upper, nothing else. Null not changed.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		[HasTest("TFirstToUpper")]
		public static string FirstToUpper(this string s)
		{
			if (s == null)
				return null;
			if (s.Length == 0)
				return s;
			if (s.Length == 1)
				return s.ToUpper();
			return s.Substring(0, 1).ToUpper() + s.Substring(1, s.Length - 1);
		}

		/// <summary>
		/// Nahradi first character to lower, nothing else. Null not changed.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		[HasTest("TFirstToLower")]
		public static string FirstToLower(this string s)
		{
			if (s == null)
				return null;
			if (s.Length == 0)
				return s;
			if (s.Length == 1)
				return s.ToLower();
			return s.Substring(0, 1).ToLower() + s.Substring(1, s.Length - 1);
		}

		/// <summary>
		/// Vraci priznak, zda zadane retezce obsahuji zadany retezec
		/// </summary>
		/// <param name="arr">Pole</param>
		/// <param name="s">Testovany retezec</param>
		/// <returns>arr pole;</returns>
		[HasTest("T_ArrContains")]
		public static bool ArrContains(string[] arr, string s, Case c)
		{
			if (arr == null)
				return false;

			foreach (var a in arr)
			{
				if (Strings.Compare(a, s, c))
					return true;
			}
			return false;
		}

		[HasTest("T101")]
		public static bool IsNullEmptyOrWhite(this string s)
		{
			return string.IsNullOrEmpty(s) || string.IsNullOrEmpty(s.Trim());
		}

		public static bool NotNullEmptyOrWhite(this string s)
		{
			return !IsNullEmptyOrWhite(s);
		}

		[HasTest("T102")]
		public static bool IsNullOrEmpty(this string s)
		{
			return string.IsNullOrEmpty(s);
		}

		public static bool NotNullOrEmpty(this string s)
		{
			return !string.IsNullOrEmpty(s);
		}

		[HasTest("T103")]
		public static bool IsInt(this string ret)
		{
			if (ret == null) throw new ArgumentNullException();
			return Conv.IsInt(ret);
		}

		[HasTest("T104")]
		public static bool IsIntOrEmpty(this string ret)
		{
			if (ret == null) throw new ArgumentNullException();
			return ret.IsNullEmptyOrWhite() || Conv.IsInt(ret);
		}

		[HasTest("T105")]
		public static bool IsDec(this string ret)
		{
			if (ret == null) throw new ArgumentNullException();
			return Conv.IsDec(ret);
		}

		[HasTest("T106")]
		public static bool IsDecOrEmpty(this string ret)
		{
			if (ret == null) throw new ArgumentNullException();
			return ret.IsNullEmptyOrWhite() || Conv.IsDec(ret);
		}

		[System.Obsolete]
		public static Regex reIsEmail = new Regex(@"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$", RegexOptions.Compiled);
		[System.Obsolete]
		public static Regex reEmail = new Regex(@"([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)", RegexOptions.Compiled);

		[HasTest("TIsEmail")]
		public static bool IsEmail(this string email)
		{
			if (email == null)
				throw new ArgumentNullException();

			// test na konec tecky
			if (email.EndsWith("."))
				return false;

			try
			{
				MailAddress ma = new MailAddress(email);
				return ma.Address == email;
			}
			catch
			{
				return false;
			}
		}

		public static bool IsEmailOrEmpty(string email)
		{
			if (email.IsNullEmptyOrWhite())
				return true;
			return IsEmail(email);
		}

		public static bool IsEmailList(string email)
		{
			if (email == null)
				throw new ArgumentException();

			foreach (var em in SplitAndTrim(email, ","))
			{
				if (!IsEmail(em))
					return false;
			}
			return true;
		}

		[HasTest("TIsASCII")]
		public static bool IsASCII(string value)
		{
			return Encoding.UTF8.GetByteCount(value) == value.Length;
		}

		[HasTest("TDIsExclusiveString")]
		public static bool IsExclusiveString(string s)
		{
			if (s == null)
				throw new ArgumentNullException("s");
			HashSet<char> set = new HashSet<char>(s);
			return set.Count == s.Length;
		}
	}

	public class XmlNotValidException : Exception
	{
		protected string[] _errs;
		public string[] errors { get { return _errs; } }
		public XmlNotValidException(string msg, string[] errors)
			: base(msg)
		{
			_errs = errors;
		}
	}
}
