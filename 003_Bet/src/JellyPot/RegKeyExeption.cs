/*
 * Exception carrying a Reason whose only value is InvalidCode; RegUtils catches it for each domain
 * while verifying registrations.
 */
namespace Bet.JellyPot {
	using System;


	internal class RegKeyExeption : Exception {

		public enum Reason {
			InvalidCode
		}

		protected Reason _reason ;

		public Reason reason {
			get {
				return _reason ;
			}
		}



		protected RegKeyExeption() {
		}


		public RegKeyExeption( Reason reason ) {
			_reason = reason ;
		}
	}
}
