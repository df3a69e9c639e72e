using System.Collections.Generic;
using System.Text;

namespace Bet.Xml
{
	/// <summary>
	/// Řádky dat za sebou jako XML fragment.
	/// </summary>
	public class XDataRowCol : List<XDataRow>
	{
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (XDataRow r in this)
				sb.Append(r);
			return sb.ToString();
		}
	}
}
