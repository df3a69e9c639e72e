using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

using System.Net.Mail;

namespace GalviRen
{
	public static partial class Strings
	{
		/// <summary>
		/// Matches one quoted piece that starts at a line start or the text start and ends at a
		/// line end or the text end. Singleline lets the content span newlines.
		/// </summary>
		private static Regex reSlozenaBunka = new Regex(@"(?<=\n|^)""(?<content>.*?)""(?=\n|$)", RegexOptions.Compiled | RegexOptions.Singleline);

		/// <summary>
		/// Naparsuje string s tabularnimi oddelovaci do 2D pole.
		/// Radky jsou oddelene novym radkem, bunky znakem tabulator.
		/// Vystupem jsou pole bunek (2D pole). Kratsi radky jsou doplneny prazdnymi bunkami na delku nejdelsiho radku.
		/// </summary>
		/// <param name="content"></param>
		/// <returns></returns>
		public static string[][] ParseTabString(string content)
		{
			return NormalizeTableContent(content.SplitToLines());
		}

		// predpripravi data do obdelnikoveho pole
		static string[][] NormalizeTableContent(string[] lines)
		{
			List<string[]> llines = new List<string[]>();

			int maxRow = 0;

			foreach (string line in lines)
			{
				// Blank lines and lines starting with '#' are dropped.
				if (line.Trim() != "" && !line.StartsWith("#"))
				{
					string[] cells = line.SplitAndTrim("\t");
					maxRow = Math.Max(maxRow, cells.Length);
					llines.Add(cells);
				}
			}

			List<string[]> lltmp = new List<string[]>();
			foreach (var line in llines)
			{
				if (line.Length == maxRow)
				{
					lltmp.Add(line);
				}
				else
				{
					var l=new List<string>();
					l.AddRange(line);
					// Pads short rows, e.g. maxRow 3 turns ["a"] into ["a","",""].
					l.IncreaseLength(maxRow, "");
					lltmp.Add(l.ToArray());
				}
			}
			return lltmp.ToArray();
		}

		/// <summary>
		/// Parses exceal string with tabular delimiters.
		/// </summary>
		/// <param name="content">Content string - tab cells and line rows</param>
		/// <returns>2d array of string cells</returns>
		/// <remarks>When the content contains quotes then cells spanning more lines are joined, otherwise lines are split simply.</remarks>
		[HasTest("TExcelParse")]
		public static string[][] ParseExcelTabString(string content)
		{
			// bunky obsahujici vice jak jeden radek
			if (content == null) return null;
			// All line ends become '\n', so splitting on '\n' works for CRLF and CR input.
			string ncont = content.Replace("\r\n", "\n").Replace('\r', '\n');

			string[] lines;
			// komplikovane parsovani - pokud jsou v textu uvozovky
			if (ncont.Contains("\""))
			{
				string[] cells = ncont.Split('\t');
				for (int i = 0; i < cells.Length; i++)
				{
					string c = cells[i];
					c = reSlozenaBunka.Replace(c, m =>
					{
						var s = m.Groups["content"].Value;
						// Only quoted text spanning lines is unquoted and has doubled quotes
						// collapsed. Single-line quoted text keeps its quotes.
						if (s.Contains('\n'))
						{
							s = s.Replace("\"\"", "\"");
							// Hides the newlines inside the cell so the split on '\n' below keeps
							// the cell whole. They come back as Environment.NewLine.
							s = s.Replace("\n", "&xnl;");
						}
						return s;
					});
					cells[i] = c;
				}

				lines = string.Join("\t", cells).Split('\n');
				for (int i = 0; i < lines.Length; i++)
				{
					lines[i] = lines[i].Replace("&xnl;", Environment.NewLine);
				}
			}
			else
			{
				lines = ncont.Split('\n');
			}

			return Strings.NormalizeTableContent(lines);
		}

		/// <summary>
		/// Creates an contnet string for Excel aplication (from 2D table of cells).
		/// </summary>
		/// <param name="c">Cell array.</param>
		/// <returns>String content.</returns>
		[HasTest("TExcelJoin")]
		public static string CreateExcelTabString(string[][] c)
		{
			string[] r = new string[c.Length];
			// Rows are cloned so quoting never changes the caller's arrays.
			c = c.Select(row => (string[])row.Clone()).ToArray();
			for (int i = 0; i < c.Length; i++)
			{
				for (int j = 0; j < c[i].Length; j++)
				{
					if (c[i][j].Contains("\n"))
						c[i][j] = '\"' + c[i][j].Replace("\"", "\"\"") + '\"';

					r[i] = string.Join("\t", c[i]);
				}
			}
			return string.Join(Environment.NewLine, r) + Environment.NewLine;
		}
	}
}
