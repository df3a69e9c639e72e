namespace Bet.Xml
{
	/// <summary>
	/// Tabulka dat: řádky pod jedním kořenovým elementem.
	/// </summary>
	public class XDataTable : XDataRowCol
	{
		private readonly string _elementName;

		public XDataTable(string elementName)
		{
			_elementName = elementName;
		}

		public override string ToString()
		{
			return string.Format("<{0}>{1}</{0}>", _elementName, base.ToString());
		}
	}
}
