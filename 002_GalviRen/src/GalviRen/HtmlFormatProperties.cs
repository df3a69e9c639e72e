using System;

namespace GalviRen
{
	/// <summary>
	/// Popisuje vlastnosti formaceni HTML pole.
	/// </summary>
	public class HtmlFormatProperties
	{
		/// <summary>
		/// Zda se typografuji predlozky. Default = false
		/// </summary>
		public Boolean Predlozky = false;
		
		/// <summary>
		/// Zda se pouzivaji specialni cislice. Default = false.
		/// </summary>
		public Boolean Cisla = false;
		
		/// <summary>
		/// Zda se vybrany text pred zpracovanim konvertuje na HTML. Default = true.
		/// </summary>
		public Boolean ToHtml = true;
		/// <summary>
		/// Defaults come from the field initializers, so a new instance has only ToHtml set to
		/// true.
		/// </summary>
		public HtmlFormatProperties()
		{
			
		}
	}
}
