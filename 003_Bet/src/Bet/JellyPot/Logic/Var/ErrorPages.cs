using System.Web;

namespace Bet.JellyPot
{
	/// <summary>
	/// Ukončí požadavek chybovou stránkou serveru s daným HTTP stavem.
	/// </summary>
	public static class ErrorPages
	{
		/// <summary>Stránka nenalezena (404).</summary>
		public static void GoTo404()
		{
			throw new HttpException(404, "Požadovaná stránka neexistuje.");
		}

		/// <summary>Chyba serveru (500).</summary>
		public static void GoTo500()
		{
			throw new HttpException(500, "Požadavek nelze zpracovat.");
		}

		/// <summary>Požadavek jiný než GET/HEAD na adresu vyžadující SSL (403).</summary>
		public static void ThrowSslError()
		{
			throw new HttpException(403, "Adresa vyžaduje zabezpečené připojení (https).");
		}
	}
}
