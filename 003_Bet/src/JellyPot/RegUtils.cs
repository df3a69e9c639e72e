/*
 * Reads the Domain entries of runtime.config in three ways: all entries unchecked, only those
 * whose key decodes and is valid now, or every decoded key. GetRegKey supplies each key.
 */
namespace Bet.JellyPot {
	using System.Collections.Generic;
	using System.Xml;
	using Bet.WebUtils;


	internal static class RegUtils {

		internal static RegKeyL[] ReadAllRegistrations() {
			List<RegKeyL> regs = new List<RegKeyL>() ;
			foreach( XmlElement xEl in RuntimeConfig.Current.GetNodes("/Domains/Domain") ) {
				regs.Add( new RegKeyL(xEl) ) ;
			}
			return regs.ToArray() ;
		}

		/// <summary>
		/// Keeps the domains whose key is valid now and skips the others without error. Each domain
		/// whose key fails to decode adds a message, and all the messages are thrown together in
		/// one ConfigException after the loop.
		/// </summary>
		internal static RegKeyL[] ReadAndVerifyRegistrations() {
			List<RegKeyL> regs = new List<RegKeyL>() ;
			List<string> errorMsgs = new List<string>() ;
			foreach( XmlElement xEl in RuntimeConfig.Current.GetNodes("/Domains/Domain") ) {
				string host = xEl.Attributes["host"].Value ;
				string regKey = GetRegKey(xEl, host) ;
				try {
					RegKey reg = RegKey.DeCode(host, regKey) ;
					if( reg.isValidNow ) {
						regs.Add( new RegKeyL(xEl) ) ;
					}
				}
				catch( RegKeyExeption ) {
					string a1 = TextUtils.GetAdminText("Registrations/BadKey1") ;
					errorMsgs.Add( string.Format(a1, host) ) ;
				}
			}
			if( errorMsgs.Count > 0 ) {
				string a1 = TextUtils.GetAdminText("Registrations/BadKey2") ;
				throw new ConfigException(Cfg.Runtime, a1, errorMsgs.ToArray()) ;
			}
			return regs.ToArray() ;
		}

		internal static RegKey[] GetAllRegistrations() {
			List<RegKey> regs = new List<RegKey>() ;
			foreach( XmlElement xEl in RuntimeConfig.Current.GetNodes("/Domains/Domain") ) {
				string host = xEl.Attributes["host"].Value ;
				string key = GetRegKey(xEl, host) ;
				RegKey reg = RegKey.DeCode(host, key) ;
				regs.Add(reg) ;
			}
			return regs.ToArray() ;
		}


		// Klíč z atributu registrationKey, nebo text souboru v registrationKeyPath.
		static string GetRegKey(XmlElement xEl, string serverName) {
			// A non-empty registrationKeyPath takes precedence: the key is the trimmed text of
			// that XML file's root element. Otherwise the registrationKey attribute is used.
			string keyPath = GalviRen.XmlUtils.Attribute(xEl, "registrationKeyPath") ;
			if( keyPath != "" ) return GalviRen.XmlUtils.LoadXml(keyPath).DocumentElement.InnerText.Trim() ;
			return GalviRen.XmlUtils.Attribute(xEl, "registrationKey") ;
		}
	}
}
