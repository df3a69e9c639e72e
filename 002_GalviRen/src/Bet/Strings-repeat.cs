using System;
using System.Text;

namespace GalviRen
{
	public static partial class Strings
	{
		/// <summary>
		/// Creates string that is repeating input string by given count.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		[HasTest("T2")]
		public static string Repeat(this string text, int count)
		{
			string s = null;
			if (text != null)
			{
				s = "";
				if (text.Length * count > 0)
				{
					StringBuilder sb = new StringBuilder(text.Length * count);
					for (int i = 0; i < count; i++)
					{
						sb.Append(text);
					}
					s = sb.ToString();
				}
			}
			return s;
		}

		/// <summary>
		/// Creates string with given number of space chars.
		/// Same as String.Repeat(" ", count)
		/// </summary>
		/// <param name="count">Number of spaces</param>
		/// <returns>Creted spaces</returns>
		public static string Spaces(int count)
		{
			return Repeat(" ", count);
		}
	}
}
