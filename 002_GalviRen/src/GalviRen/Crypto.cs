/*
 * Computes MD5 digests of strings and files as lowercase hex or truncated Base64, encrypts and
 * decrypts strings with Rijndael, builds random strings from a character mask, and turns an Int32
 * into a short string over a mask and back. HashCore and Hash8Core supply digests to the string
 * formatters, and InitializeSymetricCrypto builds the cipher for EncryptString and DecryptString,
 * which must be given the same key. CodeInt9/DecodeInt9 and CodeInt6/DecodeInt6 are matching pairs
 * that share GetCodeSalt and split the number into 4-bit or 6-bit groups; decoding needs the same
 * mask that was used for encoding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GalviRen {
public static class Crypto {
	
	/// <summary>
	/// Hashes the UTF-16 bytes of the string, so the 16-byte digest differs from Hash8Core's UTF-8
	/// digest for most strings.
	/// </summary>
	private static byte[] HashCore(string s) {
		byte[] b1 = System.Text.Encoding.Unicode.GetBytes(s);
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] t = md5.ComputeHash(b1);
		return t;
	}
	
	/// <summary>
	/// Computes a shorter form of hashed string in 16 characters, with some discrimination
	/// capabilities. Only for some applications, where some discrimination is desired but 
	/// not absolutelly needed. T16-HashBase64.
	/// </summary>
	/// <param name="s">Input string to hash.</param>
	/// <returns>Hashed strin in 16 chars.</returns>
	[HasTest("THashBase64")]
	public static string HashBase64(string s) {
		// 16 digest bytes give 24 Base64 characters, the last two being padding; taking 22 keeps
		// only the data characters.
		return Convert.ToBase64String(HashCore(s)).Substring(0, 22);
	}
	
	[Obsolete("Use Hash16 for indentical behavior or Hash8 for standard behavior instead.")]
	public static string Hash(string s) {
		return Hash16(s);
	}
	
	/// <summary>
	/// Computes Hash in 16 bytes.
	/// </summary>
	/// <param name="s"></param>
	/// <returns></returns>
	[HasTest("THash")]
	public static string Hash16(string s) {
		// Each byte becomes two lowercase hex digits, so the result is always 32 characters; for
		// example 0x0A gives "0a".
		byte[] t = HashCore(s);
		string ret = "";
		foreach (byte b in t) {
			ret = ret + string.Format("{0:x2}", b);			
		}
		return ret;
	}
	
	/// <summary>
	/// Uses UTF-8 bytes, unlike HashCore's UTF-16, so Hash8 and Hash16 give different hex for the
	/// same text.
	/// </summary>
	public static byte[] Hash8Core(string s) {
		byte[] buffer = Encoding.UTF8.GetBytes(s);
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		return md5.ComputeHash(buffer);
	}
	
	/// <summary>
	/// Computes a shorter form of hashed string in 16 characters, with some discrimination
	/// capabilities. Only for some applications, where some discrimination is desired but 
	/// not absolutelly needed. T8-HashBase64.
	/// </summary>
	/// <param name="s">Input string to hash.</param>
	/// <returns>Hashed strin in 16 chars.</returns>
	[HasTest("THash8Base64")]
	public static string Hash8Base64(string s) {
		// Same truncation to 22 characters as HashBase64, but over the UTF-8 digest.
		return Convert.ToBase64String(Hash8Core(s)).Substring(0, 22);
	}
	
	[HasTest("THash8")]
	public static string Hash8(string s) {
		byte[] t = Hash8Core(s);
		string ret = "";
		foreach (byte b in t) {
			ret = ret + string.Format("{0:x2}", b);				
		}
		return ret;
	}
		
	
	public static string HashForFile(string path) {
		byte[] b = null;
		// The file is streamed into the hash rather than read whole; FileMode.Open throws if the
		// path does not exist.
		using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read)) {
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			b = md5.ComputeHash(fs);
			fs.Close();
		}
		string s = "";
		foreach (byte b1 in b) {
			s = s + string.Format("{0:x2}",b1);
		}
		return s;
	}
	
	private static RijndaelManaged InitializeSymetricCrypto(string key) {
		// Length is checked in characters; with ASCII encoding each becomes one byte, giving a
		// 128, 192 or 256-bit key.
		if (key.Length != 16 && key.Length != 24 && key.Length != 32) {
			throw new ArgumentException("Key must be 16, 24 or 32 chars length", "key");
		}
		RijndaelManaged rm = new RijndaelManaged();
		rm.Key = Encoding.ASCII.GetBytes(key);
		MD5 md5 = new MD5CryptoServiceProvider();
		// The IV is the MD5 of the key plus a fixed suffix, 16 bytes to match the 128-bit block,
		// so encryption and decryption rebuild the same IV from the key alone.
		rm.IV = md5.ComputeHash(Encoding.ASCII.GetBytes(key + "Encoding"));
		return rm;
	}
	
	public static String EncryptString(String s, String key) {
		// Plaintext is UTF-16 encoded, and DecryptString decodes with the same encoding.
		Byte[] buffer = Encoding.Unicode.GetBytes(s);
		MemoryStream ms = new MemoryStream();
		CryptoStream cs = new CryptoStream(ms, InitializeSymetricCrypto(key).CreateEncryptor(), 
		                                   CryptoStreamMode.Write);
		cs.Write(buffer, 0, buffer.Length);
		// Closing the CryptoStream writes the final padded block; ms.ToArray still works after ms
		// is closed.
		cs.Close();
		ms.Close();
		return Convert.ToBase64String(ms.ToArray());
	}
	
	public static String DecryptString(String s, String key) {
		ArrayList bs = new ArrayList();
		Int32 totalRead = 0, read = 0;
		Byte[] buffer = new Byte[1024];
		MemoryStream ms = new MemoryStream(Convert.FromBase64String(s));
		CryptoStream cs = new CryptoStream(ms, 
		                                   InitializeSymetricCrypto(key).CreateDecryptor(), 
		                                   CryptoStreamMode.Read);
		// Reads decrypted bytes in 1024-byte chunks until Read returns 0, so totalRead ends equal
		// to bs.Count.
		do {
			read = cs.Read(buffer, 0, buffer.Length);
			for (Int32 i = 0; i < read; i++) bs.Add(buffer[i]);
			totalRead += read;
		} while (read>0);
		cs.Close();
		ms.Close();
		return System.Text.Encoding.Unicode.GetString((Byte[])bs.GetRange(0,totalRead).ToArray(typeof(Byte)));
	}
	
	public static String RndString(String maska, Int32 count) {
		Byte[] buffer = new Byte[count];
		Char[] ret = new Char[count];
		(new RNGCryptoServiceProvider()).GetBytes(buffer);
		int i1=0;
		                                  
		for (Int32 ci=0; ci<buffer.Length;ci++) {
			i1 = (i1+buffer[ci]) % maska.Length;
			ret[ci] = maska[i1];
		}
		return new string(ret);
	}
	
	/// Method return only string with no duplicate characters.
	[HasTest("T1")]
	public static String RndStringExclusive(String baseMask, Int32 count) {
		// Each chosen character is removed, so the mask needs at least count characters.
		if (baseMask.Length < count) {
			throw new ArgumentException("Maska musí být mít nejméně požadovaný počet znaků.");
		}
		// Repeated mask characters could appear twice in the result, so they are rejected.
		if (! Strings.IsExclusiveString(baseMask)) {
			throw new ArgumentException("V masce se nesmí žádné znaky opakovat.");
		}
		Byte[] buffer = new Byte[count];
		Char[] ret = new Char[count];
		List<char> cs = new List<char>(baseMask);
		(new RNGCryptoServiceProvider()).GetBytes(buffer);
		int i1=0;                                  
		// The index is taken modulo the shrinking list; for "abcd" and bytes 6, 3: 6%4=2 gives 'c'
		// leaving "abd", then (2+3)%3=2 gives 'd'.
		for (Int32 ci=0; ci<buffer.Length;ci++) {
			i1 = (i1+buffer[ci]) % cs.Count;
			ret[ci] = cs[i1];
			cs.RemoveAt(i1);
		}
		return new string(ret);
	}
	
	/// <summary>
	/// Code positive integer up to 2^32-1 to 9 readable chars (0-9,A-F) and append validatin
	/// character. Maska must have at least 16 chars, eg. "0123456789ABCDEF" and optionaly 
	/// additional character shuffling
	/// </summary>
	/// <param name="c"></param>
	/// <param name="mask"></param>
	/// <returns></returns>
	[HasTest("T2")]
	public static String CodeInt9(Int32 c, String mask) {
		if (mask == null) {
			throw new ArgumentNullException("mask");
		}
		if (mask.Length<16) {
			throw new ArgumentException("Mask must have at least 16 characters.", "mask");
		}
		// The salt is 0 to 15 and shifts every character; only the first 16 mask characters are
		// used, and they must be distinct for DecodeInt9 to round-trip.
		Int32 salt = GetCodeSalt(c);
		Byte[] bits = IntToByteArray8(c);
		List<Char> result = new List<Char>();
		for (Int32 i=0; i<8; i++) {
			// Nibble i, lowest first, picks mask[(nibble+i+salt)%16]; for c=0 the salt is 1, and
			// with mask "0123456789ABCDEF" the result is "123456781".
			result.Add(mask[(bits[i]+i+salt)%16]);
		}
		// The ninth character stores the salt, which the decoder reads first.
		result.Add(mask[salt]);
		return new String(result.ToArray());
	}
	
	/// <summary>
	/// Decodes number from its "9-encrypted" string form created by CodeInt9 method. T2.
	/// </summary>
	/// <param name="s">Input string in a 9-encrypted form.</param>
	/// <param name="mask">Encryption mask (same as the one used for encoding).</param>
	/// <returns>Decoded number.</returns>
	[HasTest("T2")]
	public static Int32 DecodeInt9(String s, String mask) {
		if (mask == null) {
			throw new ArgumentNullException("mask", "(Ex 275)");
		}
		if (mask.Length<16) {
			throw new ArgumentException("mask", "Mask must have at least 16 characters (Ex 276).");
		}
		if (s.Length != 9) {
			throw new ArgumentException("s", "(Ex 277, " + HUtils.SNullEmpty(s) + ")");
		}
		List<Char> ss = new List<Char>();
		ss.AddRange(s);
		// The salt is recovered from the position of the last character.
		Int32 pos = mask.IndexOf(ss[8]);
		if (pos==-1) {
			throw new ArgumentException("s", "(Ex 282, " + HUtils.SNullEmpty(s) + ")");
		}
		ss.RemoveAt(8);
		Byte[] bits = new Byte[8];
		for (Int32 i=0; i<8; i++) {
			Int32 p1 = mask.IndexOf(ss[i]);
			if (p1 == -1) {
				throw new ArgumentException("s", "(Ex 289, " + HUtils.SNullEmpty(s) + ")");
			}
			// Adding 32 keeps the value non-negative before the modulo, since i is at most 7 and a
			// valid salt at most 15; p1=1, i=0, pos=1 gives 0.
			p1 = (p1 + 32 - i - pos) % 16;
			bits[i] = (Byte) p1;
		}
		return ByteArray8ToInt(bits);
	}
	
	/// <summary>
	/// Each residue test sets its own bit, so the salt is 0 to 15; for c=10 the tests on 2 and 3
	/// hold, giving 1+2=3. For negative c, C# remainders are negative, so only the even test can
	/// hold.
	/// </summary>
	private static Int32 GetCodeSalt(Int32 c) {
		Int32 n=0;
		if (c % 2 == 0) {n++;}
		if (c % 3 == 1) {n+=2;}
		if (c % 5 == 3) {n+=4;}
		if (c % 7 == 4) {n+=8;}
		return n;
	}
	
	[HasTest("TestIntToByteArr8")]
	private static Byte[] IntToByteArray8(Int32 c) {
		// The shift keeps the sign, so negative values also split into eight nibbles, the top one
		// at most 15.
		return new Byte[] {	
			(Byte) (c & 0xF), 
			(Byte) ((c >> 4 ) & 0xF), 
			(Byte) ((c >> 8 ) & 0xF), 
			(Byte) ((c >> 12) & 0xF), 
			(Byte) ((c >> 16) & 0xF), 
			(Byte) ((c >> 20) & 0xF), 
			(Byte) ((c >> 24) & 0xF), 
			(Byte) ((c >> 28) & 0xF)};
	}
	
	/// <summary>
	/// Converts an array of 8 elements of each 4 bits to Int32. T2.
	/// </summary>
	/// <param name="c">Byte array with 8 positive 8-bit values.</param>
	/// <returns>Converted Int32.</returns>
	[HasTest("TestIntToByteArr8")]
	private static Int32 ByteArray8ToInt(Byte[] c) {
		return ByteArray8ToInt(c[0], c[1], c[2], c[3], c[4], c[5], c[6], c[7]);
	}
	
	/// <summary>
	/// Shifting c7 by 28 fills the sign bit, so a negative number encoded by CodeInt9 decodes to
	/// the same negative number.
	/// </summary>
	private static Int32 ByteArray8ToInt(Byte c0, Byte c1, Byte c2, Byte c3, Byte c4, Byte c5, Byte c6, Byte c7) {
		return (Int32)(
			(c7 << 28) 
			| (c6 << 24) 
			| (c5 << 20) 
			| (c4 << 16) 
			| (c3 << 12) 
			| (c2 << 8) 
			| (c1 << 4) 
		    | c0
		);
	}
	
	[HasTest("T3")]
	public static String CodeInt6(Int32 c, String mask) {
		if (mask == null) {
			throw new ArgumentNullException("mask");
		}
		if (mask.Length<64) {
			throw new ArgumentException("Mask must have at least 64 characters.", "mask");
		}
		// Only the first 64 mask characters are used, and they must be distinct for DecodeInt6 to
		// find the right positions.
		Int32 salt = GetCodeSalt(c);
		Byte[] bits = IntToByteArray6(c);
		Char[] res = new Char[6];
		// The first five characters each carry 6 bits, covering bits 0 to 29.
		for (Int32 i=0; i<5; i++) {
			res[i] = mask[(bits[i]+i+salt)%64];
		}
		// The last character packs the top two bits above the 4-bit salt, giving an index 0 to 63;
		// for c=0 it is mask[1].
		Int32 pos1 = (bits[5] << 4) | salt;
		res[5] = mask[pos1];
		return new String(res);
	}
	
	[HasTest("T3")]
	public static Int32 DecodeInt6(String s, String mask) {
		if (mask == null) {
			throw new ArgumentNullException("mask");
		}
		if (mask.Length<64) {
			throw new ArgumentException("Mask must have at least 64 characters.", "mask");
		}
		if (s.Length != 6) {
			throw new ArgumentException("Int to decode must have exact six chars.", "s");
		}
		List<Char> ss = new List<Char>();
		ss.AddRange(s);
		Int32 pos = mask.IndexOf(ss[5]);
		if (pos==-1) {
			throw new ArgumentException("s");
		}
		// The low 4 bits of the last character's position are the salt, and bits 4 and 5 are the
		// number's top two bits.
		Int32 salt = (((Byte) pos) & 0x0F);
		Byte[] bits = new Byte[6];
		for (Int32 i=0; i<5; i++) {
			Int32 p1 = mask.IndexOf(ss[i]);
			if (p1 == -1) {
				throw new ArgumentException("s");
			}
			// Adding 128 keeps the value non-negative, since i is at most 4 and the salt at most
			// 15.
			p1 = (p1 - i - salt + 128) % 64;
			bits[i] = (Byte) p1;
		}
		bits[5] = (Byte) (pos >> 4 & 0x3);
		return ByteArray6ToInt(bits);
	}
	
	private static Byte[] IntToByteArray6(Int32 c) {
		// Five 6-bit groups and one 2-bit group cover all 32 bits.
		return new Byte[] {	
			(Byte) (c & 0x3F), 
			(Byte) ((c >>  6) & 0x3F), 
			(Byte) ((c >> 12) & 0x3F), 
			(Byte) ((c >> 18) & 0x3F), 
			(Byte) ((c >> 24) & 0x3F), 
			(Byte) ((c >> 30) & 0x3)
		};
	}
	
	private static Int32 ByteArray6ToInt(Byte[] c) {
		return ByteArray6ToInt(c[0], c[1], c[2], c[3], c[4], c[5]);
	}
	
	private static Int32 ByteArray6ToInt(Byte c0, Byte c1, Byte c2, Byte c3, Byte c4, Byte c5) {
		// Only the low two bits of c5 are shifted to 30, restoring the sign bit.
		return (Int32)(
			((c5 & 0x03) << 30) 
			| (c4 << 24) 
			| (c3 << 18) 
			| (c2 << 12) 
			| (c1 << 6) 
		    | c0);
	}
    
}
}
