/*
 * Checks a password typed twice. On success, both inputs show an equal-length prefix of pwdMask,
 * and the real password is kept in txPwdA.AdditionalValue. A later call that finds those masks
 * intact reuses the stored password. Otherwise ValideBasic checks emptiness, maximum length, the
 * subclass's IsPwdStrong rule and then equality, and records the failure in err.
 */
using System.Web.UI;


using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Registration.UI
{
	public abstract class PwdValidator
	{
		public PwdErrType err
		{
			get; protected set;
		}

		//-----------

		/// <summary>password (valid only when no error)</summary>
		public string pwd
		{
			get;
			protected set;
		}

		//-----------
		// used to hide input values and additively compare them
		const string pwdMask = "E67onsA1YPqw3uR2jTbk5vXWFLVmzJfieyIrG4dQxch9l8ZO";


		public void Valide(Input txPwdA, Input txPwdB)
		{
			bool res = true;
			string vA = txPwdA.Value;

			// Example: a stored 6-character password leaves both inputs showing the mask's first 6
			// characters. Editing either input breaks the length or prefix match, which forces
			// revalidation.
			bool valPresent = txPwdA.AdditionalValue != null 
				&& txPwdA.AdditionalValue.Length == txPwdA.Value.Length
				&& Strings.StartsWith_ext(pwdMask, txPwdA.Value, Case.Senzitive)
				&& txPwdA.AdditionalValue.Length == txPwdB.Value.Length
				&& Strings.StartsWith_ext(pwdMask, txPwdB.Value, Case.Senzitive);

			if (! valPresent)
			{
				if (txPwdA.AdditionalValue != null)
					txPwdB.Value = "";		// klientske vymazani v druhem recyklujeme jen tady

				res = ValideBasic(txPwdA.Value, txPwdB.Value);

				if (res)
				{
					txPwdA.AdditionalValue = vA;
					// ValideBasic rejects passwords longer than the mask, so Substring cannot run
					// past it.
					txPwdA.Value = pwdMask.Substring(0, vA.Length);
					txPwdB.Value = pwdMask.Substring(0, vA.Length);
					this.pwd = vA;
				}
				else
				{
					txPwdA.AdditionalValue = null;
					txPwdA.Value = "";
					txPwdB.Value = "";
					this.pwd = null;
				}
			}
			else
				this.pwd = txPwdA.AdditionalValue;

			
		 }

		protected bool ValideBasic(string pwdA, string pwdB)
		{

			bool res = true;
			this.err = PwdErrType.Ok;

			if ( pwdA.Length == 0)
			{
				err = PwdErrType.Empty;
				res = false;
			}
			else if (pwdA.Length > pwdMask.Length)
			{
				err = PwdErrType.TooLong;
				res = false;
			}
			else
			{
				// This local err shadows the property, which is set only when the strength check
				// fails.
				PwdErrType err = IsPwdStrong(pwdA);
				if (err != PwdErrType.Ok)
				{
					this.err = err;
					res = false;
				}
			}


			if (res)
			{
				res = Strings.Compare(pwdA, pwdB, Case.Senzitive);
				if (!res)
				{
					err = PwdErrType.NotMatch;
				}
			}

			return res;

		}

		public abstract PwdErrType IsPwdStrong(string pwd);


		//------------

		protected PwdValidator()
		{}

		public enum PwdErrType
		{
			Ok = 0,
			Empty = 1,
			TooShort = 2,
			TooLong = 3,
			TooSimple = 4,
			NotMeetRules = 5,

			NotMatch = 6,

		}
	}


}
