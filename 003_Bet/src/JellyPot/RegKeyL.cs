/*
 * Reads one registered domain's settings from a Domain element once in the constructor; the
 * setters are private, so the values stay fixed afterwards.
 */
namespace Bet.JellyPot {
	using System.Xml;
	using GalviRen;


	/// <summary>
	/// Registrovaná doména z runtime.config (/Domains/Domain): jméno serveru a přesměrování.
	/// </summary>
	public class RegKeyL {

		public string serverName { get; private set; }
		public string redirectTo { get; private set; }
		public string defaultPath { get; private set; }
		public bool useSsl { get; private set; }
		public bool varyByLang { get; private set; }

		internal RegKeyL(XmlElement xDomain) {
			serverName = XmlUtils.Attribute(xDomain, "host") ;
			redirectTo = XmlUtils.Attribute(xDomain, "redirectTo") ;
			defaultPath = XmlUtils.Attribute(xDomain, "defaultPath") ;
			// Both flags come from Conv.ToBool on the element's attributes; how an absent
			// attribute converts is decided by that helper.
			useSsl = Conv.ToBool(xDomain, "useSsl") ;
			varyByLang = Conv.ToBool(xDomain, "varyByLang") ;
		}
	}
}
