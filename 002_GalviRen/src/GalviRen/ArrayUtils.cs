using System;
using System.Collections.Generic;
using System.Linq;

namespace GalviRen {
	public static class Arr {
		#region Original .NET framework methods by Array object
		/// <summary>
		/// Vrací, zda pole obsahuje prvek
		/// </summary>
		/// <param name="array"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool Contains(Array array, object value) {
			bool ret = false;
			// A null array gives false instead of throwing. Elements are matched with Equals.
			if (array != null) ret = Array.IndexOf(array, value) > -1;
			return ret;
		}
		/// <summary>
		/// Vrací, zda pole obsahuje prvek
		/// </summary>
		/// <param name="array"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool Contains<T>(T[] array, T value) {
			bool ret = false;
			if (array != null) ret = Array.IndexOf(array, value) > -1;
			return ret;
		}
		#endregion
		/// <summary>
		/// Vraci, zda v listu existuji dve hodnoty v urcitem poradi, tj. hodnota1 - hodnota2
		/// </summary>
		/// <param name="arr"></param>
		/// <param name="val1"></param>
		/// <param name="val2"></param>
		/// <returns>0 - neni v poradi, jedna z 
		/// -1 - vetsi index se nachazi un mensim
		/// 1 - vetsi index se nachazi nad mensim</returns>
		[HasTest("T1")]
		public static int IsInOrder(Array arr, object val1, object val2) {
			if (arr == null) throw new ArgumentNullException("arr");
			int ret = 0;
			int ind1 = Array.IndexOf(arr, val1);
			int ind2 = Array.IndexOf(arr, val2);
			// The result is -1 when val1 comes first or only val1 is present, and 1 in the mirror
			// case. It is 0 when neither is present or both are found at the same index. IndexOf
			// takes first occurrences. Example with {a,b,c}: (a,c) gives -1, (x,b) gives 1 and
			// (x,y) gives 0.
			if (-1 < ind1 && ind2 == -1) ret = -1;
			else if (-1 < ind2 && ind1 == -1) ret = 1;
			else if (-1 < ind1 && ind1 < ind2) ret = -1;
			else if (-1 < ind2 && ind2 < ind1) ret = 1;
			return ret;
		}
		/// <summary>
		/// Vraci, zda v listu existuji dve hodnoty v urcitem poradi, tj. hodnota1 - hodnota2
		/// </summary>
		/// <param name="arr"></param>
		/// <param name="val1"></param>
		/// <param name="val2"></param>
		/// <returns>0 - neni v poradi, jedna z 
		/// -1 - vetsi index se nachazi un mensim
		/// 1 - vetsi index se nachazi nad mensim</returns>
		public static int IsInOrder<T>(T[] arr, T val1, T val2) {
			if (arr == null) throw new ArgumentNullException("arr");
			int ret = 0;
			int ind1 = Array.IndexOf(arr, val1);
			int ind2 = Array.IndexOf(arr, val2);
			if (-1 < ind1 && ind2 == -1) ret = -1;
			else if (-1 < ind2 && ind1 == -1) ret = 1;
			else if (-1 < ind1 && ind1 < ind2) ret = -1;
			else if (-1 < ind2 && ind2 < ind1) ret = 1;
			return ret;
		}
		/// <summary>
		/// Vraci, zda prvky v kolekci jsou vsechny jedinecne.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="arr"></param>
		/// <returns></returns>
		[HasTest("T7")]
		public static bool IsUniqueValues<T>(IEnumerable<T> arr) {
			if (arr == null) throw new ArgumentNullException("arr");
			HashSet<T> hs = new HashSet<T>();
			// HashSet.Add returns false on a repeat, so All stops at the first duplicate. An empty
			// sequence gives true.
			return arr.All(hs.Add);
		}

		public static int[] SplitToInt(string text, string separator) {
			return text.SplitToInt(separator);
		}
		/// <summary>
		/// Odstraní NULL
		/// </summary>
		/// <param name="ba"></param>
		/// <returns></returns>
		[HasTest("T3")]
		public static byte[] Trim(byte[] ba) {
			if (ba == null) return null;
			// from the first
			int start = 0;
			// Leading zeros are skipped first, then trailing ones down to start. Example:
			// {0,5,0,7,0,0} gives {5,0,7}. An all-zero array gives an empty array. When nothing is
			// trimmed, the same instance is returned.
			for (; start < ba.Length && ba[start] == 0; start++) ;
			int end = ba.Length - 1;
			for (; end > start && ba[end] == 0; end--) ;
			if (start > 0 || end < ba.Length - 1) {
				byte[] ret = new byte[end - start + 1];
				Array.Copy(ba, start, ret, 0, end - start + 1);
				return ret;
			} else return ba;
		}
		/// <summary>
		/// Má dvě pole stejný obsah bez ohledu na pořadí.
		/// </summary>
		/// <param name="alA"></param>
		/// <param name="alB"></param>
		/// <returns></returns>
		[HasTest("T4")]
		public static bool IsSameContent(string[] alA, string[] alB, Case c) {
			if (alA == null) throw new ArgumentNullException("alA");
			if (alB == null) throw new ArgumentNullException("alB");
			if (alA.Length != alB.Length) return false;
			// po strance alA
			bool[] used = new bool[alB.Length];
			foreach (string s1 in alA) {
				bool found = false;
				for (int i = 0; i < alB.Length; i++) {
					if (!used[i] && s1.Compare(alB[i], c)) {
						used[i] = true;
						found = true;
						break;
					}
				}
				if (!found) return false;
			}
			return true;
		}
		/// <summary>
		/// Má dvě pole stejný obsah bez ohledu na pořadí.
		/// </summary>
		/// <param name="alA"></param>
		/// <param name="alB"></param>
		/// <returns></returns>
		[HasTest("T5")]
		public static bool IsSameContent(decimal[] alA, decimal[] alB) {
			if (alA == null) throw new ArgumentNullException("alA");
			if (alB == null) throw new ArgumentNullException("alB");
			if (alA.Length != alB.Length) return false;
			// Decimal equality ignores scale, so 1.0m matches 1.00m.
			return alA.OrderBy(d => d).SequenceEqual(alB.OrderBy(d => d));
		}
		/// <summary>
		/// Průnik dvou polí
		/// </summary>
		/// <param name="A"></param>
		/// <param name="B"></param>
		/// <returns></returns>
		[HasTest("T6")]
		public static T[] Intersect<T>(T[] A, T[] B) {
			if (A == null) throw new ArgumentNullException("A");
			if (B == null) throw new ArgumentNullException("B");
			List<T> l = new List<T>();
			// A's order and A's duplicates are kept: {1,1,2} against {1} gives {1,1}.
			foreach (T a in A) { if (Contains(B, a)) l.Add(a); }
			return l.ToArray();
		}
	}
}
