/*
 * Inline CSS text with an optional media value; the parameterless constructor leaves both null.
 */
using System.Web.UI;


namespace Bet.AppBase.UI
{
	public class CssSimpleCode : ICssCode
	{

		public string content { get; set; }
		public string media { get; set; }


		public CssSimpleCode()
		{
		}

		public CssSimpleCode(string content)
		{
			this.content = content;
		}

		public CssSimpleCode(string media, string content)
		{
			this.media = media;
			this.content = content;
		}

	}
}
