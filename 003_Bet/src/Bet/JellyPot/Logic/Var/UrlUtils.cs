using System;
using System.Web;
using GalviRen;

namespace Bet.JellyPot
{
	/// <summary>
	/// Třída pro práci s odkazy, na webu je třeba používat metody této funkce.
	/// </summary>
	public static class UrlUtils
	{
		/// <summary>
		/// Vrací adresu serveru (protokol a jméno serveru) z aktuálního požadavku.
		/// </summary>
		public static string UrlServerName()
		{
			string serverName = null;
			if (HttpContext.Current != null)
			{
				serverName = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority);
			}
			return serverName;
		}
	}
}
