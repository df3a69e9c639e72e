using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GalviRen;

namespace Bet.JellyPot
{
	/// <summary>
	/// Funkce pro práci s velmi zjednodušenými tabulkami, které lze zadat do administrace ve full-textových položkách.
	/// Primárním účelem proto je formátování do textového rozhraní, ne pro samostatné použití
	/// </summary>
	public class TableUtils
	{

		[GalviRen.HasTest("T2, T3")]
		public static string GenerateSimpleTableContent(string content)
		{
			if (content == null || content.Trim() == "") { return ""; }
			string[][] cells;
			int[] headersIdxs;
			int maxCells = ParseContent(content, out cells, out headersIdxs);
			if (maxCells == 0) { return ""; }
			if (cells.Length == 0) { return ""; }

			System.Text.StringBuilder buffer = new System.Text.StringBuilder();
			AppBase.UI.CssAttribute cls = new AppBase.UI.CssAttribute();

			int alter = 0;
			for (int rowi = 0; rowi < cells.Length; rowi++)
			{
				string[] row = cells[rowi];
				string td = "td";

				//nadpis
				if (Arr.Contains(headersIdxs, rowi) && row.Length == 1)
				{
					string sColspan = "";
					if (maxCells > 1) { sColspan = String.Format(" colspan=\"{0}\"", maxCells); }
					buffer.AppendFormat("<tr><th{0}>{1}</th></tr>", sColspan, Rest.SimpleFormat(row[0]));
					buffer.Append(Environment.NewLine);
					continue;
				}

				//CSS tridy: first, alter, last
				cls.Clear();
				if (Arr.Contains(headersIdxs, rowi)) { td = "th"; }
				else
				{
					if (alter == 0) { cls.Add("first"); }
					if (alter == cells.Length - headersIdxs.Length - 1) { cls.Add("last"); }
					if (alter % 2 == 1) { cls.Add("alter"); }
					alter++;
				}

				//TR
				WriteTag(buffer, "tr", cls.GetValue());
				

				//TD
				for (int celli = 0; celli < maxCells; celli++)
				{
					WriteTag(buffer, td, "col" + (celli + 1));
					if (celli < row.Length && row[celli] != "")
					{
						buffer.Append(Rest.SimpleFormat(row[celli]));
					}
					else
					{
						buffer.Append("&nbsp;");
					}
					buffer.AppendFormat("</{0}>", td);
				}

				//TR
				buffer.Append("</tr>");

				buffer.Append(Environment.NewLine);
			}

			return buffer.ToString();
		}


		protected static int ParseContent(string content, out string[][] cells2, out int[] nadpisy2)
		{
			//Každá | je buňka tabulky. 2 prázdné = přeskaka se na novou buňku tabulky. Prázdná buňka zvolňuje svou pozici pro další buňku (ten prostor tedy zanikne), nesmí obsahovat dvě mezery - postup "4 mezery => 2 mezery": první dva nic nepíšou pak ty dvě mají svůj prostor, v tomto prostoru je number_of_removed_mezery/2 buněk. Buňky mají max. šířku, dobře proto funguje nastavení: 1px (všem buňkám) + doplní se prostor, kde šířka buněk nevychází.

			//REGEX na rozdělení na buňky
			string a = content;
			Regex re;
			//převod konců řádku na stejné nastavení
			re = new Regex("\n", RegexOptions.Compiled); // Linux, ... + Windows(libovolného, takže default)
			a = re.Replace(a, Environment.NewLine);
			//převedení TAB na 2 mezery, aby se nám to tabulkově nezvrtlo
			re = new Regex("\t", RegexOptions.Compiled);
			a = re.Replace(a, "  ");
			//převedení 3-nceti a víc mezer na 2 mezery
			re = new Regex(" {3,}", RegexOptions.Compiled);
			a = re.Replace(a, "  ");

			//rozdělení na jednotlivé řádky
			string[] rows = Strings.SplitAndTrim(a, Environment.NewLine);

			List<string[]> cells = new List<string[]>(rows.Length);
			List<int> nadpisy = new List<int>(rows.Length);

			int maxCells = 0;
			//naplnění polí pro řádky a sloupce
			foreach (string row in rows)
			{
				if (row == "") { continue; }
				//rozdělení buněk
				string[] cols = Strings.SplitAndTrim(row, "  ");

				if (cols.Length == 1 && Strings.StartsWith_ext(cols[0], "---"))
				{
					if (cells.Count > 0)
					{
						nadpisy.Add(cells.Count - 1);
					}
					continue;
				}

				cells.Add(cols);
				maxCells = Math.Max(maxCells, cols.Length);
			}

			cells2 = cells.ToArray();
			nadpisy2 = nadpisy.ToArray();
			return maxCells;
		}


		/// <summary>
		/// Validace dat zadaných do zjednodušené tabulky
		/// </summary>
		/// <param name="content">Vstupní data</param>
		/// <returns>Chyby validace ve formě data columnu</returns>
		public static ErrCol VerifySimpleTable(string content)
		{
			ErrCol result = new ErrCol();
			return result;
		}
		

		#region utils
		/// <summary>
		/// Zapisuje do daného string builderu otevírací button část daného HTML tagu včetně optinálního zápisu `class` atributu.
		/// </summary>
		/// <param name="sb">String builder, do kterého se bude zapisovat.</param>
		/// <param name="tag">Tag v HTML, který chceme kompletizovat do string builderu.</param>
		/// <param name="cls">CSS třída, do které má tag patřit (nepovinný parametr), pokud <c>null</c>, pak se do tagu nedoplňuje 
		/// atribut <c>class</c>.</param>
		protected static void WriteTag(System.Text.StringBuilder sb, string tag, string cls)
		{
			sb.Append("<");
			sb.Append(tag);
			if (cls != null && cls.Trim() != "") { sb.AppendFormat(" class=\"{0}\"", cls.Trim()); }
			sb.Append(">");
		}
		#endregion

		/// <summary>
		/// Zkrátí zadaný obsah (je nutný text ve formátu jednoduché tabulky), formátuje obsah na jeden textový řádek zbavený všech html tagů.
		/// </summary>
		/// <param name="content">Obsah k formátování - ve formátu velmi jednoduché tabulky.</param>
		public static string GenerateTextContent(string content)
		{
			string textContent = GenerateSimpleTableContent(content);
			textContent = HtmlUtils.RemoveAllTags(textContent); // prevod xhtml <-> text
			textContent = AppBase.UI.FormatUtils.ZkratText(textContent, 120);
			return textContent;
		}


		public static string[][] SimpleParse(string content)
		{
			string[][] cells;
			int[] headersIdxs;

			SimpleParse(content, out cells, out headersIdxs);
			return cells;
		}

		public static void SimpleParse(string content, out string[][] cells, out int[] headersIdxs)
		{
			if (content == null)
			{
				cells = null;
				headersIdxs = null;
				return;
			}
			string[][] cells2;
			int maxCells = ParseContent(content, out cells2, out headersIdxs);
			cells = new string[cells2.Length][];
			for (int rowi = 0; rowi < cells2.Length; rowi++)
			{
				cells[rowi] = new string[maxCells];
				for (int celli = 0; celli < cells2[rowi].Length; celli++)
				{
					cells[rowi][celli] = cells2[rowi][celli];
				}
			}
		}
	}
}
