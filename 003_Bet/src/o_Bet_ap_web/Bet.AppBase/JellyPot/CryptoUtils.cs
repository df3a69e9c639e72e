using System;
using System.Web;
using GalviRen;
namespace Bet.JellyPot
{
	public class CryptoUtils
	{
        /// <summary>
        /// Sifruje byte dvojici znaku
        /// </summary>
        /// <param name="key">text 16ti znaku</param>
        /// <param name="modulus"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string Code16(string key, byte modulus, byte value)
        {
            return key.Substring((value / 16 + modulus / 16) % 16, 1) + key.Substring((value + modulus) % 16, 1);
        }

        /// <summary>
        /// Desifruje dvojici znaku na byte
        /// </summary>
        /// <param name="key"></param>
        /// <param name="modulus"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public static byte DeCode16(string key, byte modulus, string ret)
        {
            byte c = (byte)key.IndexOf(ret[1]);
            byte slozky = (byte)key.IndexOf(ret[0]);

            byte i0 = (byte)((16 + slozky - modulus / 16) % 16);
            byte i1 = (byte)((16 + c - modulus % 16) % 16);
            return (byte)(i0 * 16 + i1);
        }
	}
}
