/*
 * Provides a transaction type whose open, wrap and dispose steps do no work; WrapTran wraps an
 * existing Tran in a TranWrapper and otherwise opens a new one.
 */
using GalviRen;
using System;

namespace Bet.JellyPot {
	/// <summary>
	/// Transakce v metaCMS.
	/// </summary>
	public
	abstract class ITran : IDisposable {
		public abstract void Dispose();
	}

	public
	class Tran : ITran {
		protected Tran() {
		}

		public static
		Tran Open() {
			Tran tran = new Tran();
			return tran;
		}

		public override
		void Dispose() {
		}

		public static
		Tran WrapTran(ITran tran) {
			if (tran != null && tran is Tran) {
				return new TranWrapper((Tran)tran);
			}
			else {
				return Open();
			}
		}

		/// <summary>
		/// Empty yields null, which WrapTran treats like any non-Tran argument by opening a new
		/// transaction.
		/// </summary>
		public static
		ITran Empty { get { return null; } }

		public
		class TranWrapper: Tran {
			public TranWrapper( Tran tran ): base() {
			}

			public override
			void Dispose() {
			}
		}
	}
}
