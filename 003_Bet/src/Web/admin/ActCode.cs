/*
 * Builds and reads 16-character activation codes that mix a 7-character random part with a
 * 9-character encoding of a user ID, using the alphabets from IActKeys. Generate and Create set
 * userID and code and then call CalcFullCode, which interleaves the two parts into fullCode. Parse
 * splits a 16-character string back by the same positions and decodes the ID. An instance whose
 * userID is 0 or less counts as invalid.
 */
using System;

using GalviRen;

namespace Bet.JellyPot.Registration 
{
	[Serializable()]
	public class ActCode
	{
		public bool isValid
		{
			// Parse reports failure only through this check, because a skipped or failed decode
			// leaves userID at the constructor's 0.
			get { return userID > 0; }
		}

		public int userID
		{
			get; protected set;
		}

		public string code
		{
			get; protected set;
		}

		public string fullCode
		{
			get; protected set;
		}

		/////////////////////////////////

		protected ActCode()
		{
			userID = 0;
			code = null;
		}

		protected void CalcFullCode(IActKeys keys)
		{
			// Needs code of at least 7 characters and an encoded ID of at least 9. The positions
			// below must stay the exact inverse of those read in Parse.
			string id = Crypto.CodeInt9(userID, keys.userAbc);

			fullCode = new string(new char[]{
				code[0],
				code[1],
				id[0],
				id[1],
				id[2],
				code[2],
				id[3],
				id[4],
				code[3],
				id[5],
				code[4],
				id[6],
				id[7],
				code[5],
				id[8],
				code[6]
			});
		}

		/// <param name="keys">keys to decrypt the code</param>
		[HasTestAttribute("T1")]
		public static ActCode Parse(IActKeys keys, string code)
		{
			ActCode res = new ActCode();

			if (code != null && code.Length == 16)
			{
				// Positions 2,3,4,6,7,9,11,12,14 carry the encoded ID and 0,1,5,8,10,13,15 the
				// random part, mirroring CalcFullCode.
				string cId = new string(new char[]
				{
					code[2],
					code[3],
					code[4],
					code[6],
					code[7],
					code[9],
					code[11],
					code[12],
					code[14]
				});

				string cCode = new string(new char[]
				{
					code[0],
					code[1],
					code[5],
					code[8],
					code[10],
					code[13],
					code[15]
				});

				// A decoding exception is swallowed, so bad input gives an invalid result instead
				// of an exception.
				try
				{
					res.userID = Crypto.DecodeInt9(cId, keys.userAbc);
				}
				catch
				{ }

				if (res.isValid)
				{
					res.code = cCode;
					res.CalcFullCode(keys);
				}
			}

			return res;
		}

		/// <summary>Generates random code for specified user ID and keys</summary>
		[HasTestAttribute("T1")]
		public static ActCode Generate(IActKeys keys, int userID)
		{
			ActCode res = new ActCode();
			res.userID = userID;
			res.code = Crypto.RndString(keys.codeAbc, 7);
			res.CalcFullCode(keys);
			return res;
		}

		[HasTestAttribute("T2, T3")]
		public static ActCode Create(IActKeys keys, int userID, string code)
		{
			if (code == null || code.Length != 7)
				throw new ArgumentException("code");

			ActCode res = new ActCode();
			res.userID = userID;
			res.code = code;
			res.CalcFullCode(keys);
			return res;

		}

		//////////////

		public interface IActKeys
		{
			string userAbc
			{
				get;
			}

			string codeAbc
			{
				get;
			}

		}



	}
}
