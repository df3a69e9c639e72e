namespace Bet.JellyPot {
	using System;


	/// <summary>
	/// Registrační (licenční) klíč domény. Formát klíčů vydává výrobce a v kódu není: DeCode odmítne každý klíč,
	/// takže žádná doména registraci nezíská.
	/// </summary>
	internal class RegKey {

		public string serverName { get; private set; }
		public DateTime validFrom { get; private set; }
		public DateTime validTo { get; private set; }
		public bool isUnlimited { get; private set; }
		public bool isValidToUnlimited { get; private set; }

		public bool isValidNow {
			get { return (isUnlimited || validFrom <= DateTime.Now) && (isValidToUnlimited || DateTime.Now < validTo) ; }
		}

		private RegKey() {
		}

		/// <summary>
		/// Dekóduje klíč pro server; neplatný klíč: RegKeyExeption(InvalidCode). Žádný klíč zde dekódovat nelze.
		/// </summary>
		public static RegKey DeCode(string serverName, string key) {
			throw new RegKeyExeption(RegKeyExeption.Reason.InvalidCode) ;
		}

		/// <summary>
		/// Zda se registrační klíče vyžadují.
		/// </summary>
		public static bool IsRegKeys() {
			return true ;
		}
	}
}
