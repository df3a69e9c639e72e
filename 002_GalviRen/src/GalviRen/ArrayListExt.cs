using System;
using System.Collections;
using System.Collections.Generic;

namespace GalviRen {
	/// <summary>
	/// Length and join helpers for ArrayList and List&lt;T&gt;. None of the IncreaseLength or
	/// Initialize overloads ever remove items.
	/// </summary>
	public static class ArrList {
		/// <summary>
		/// Zpusobi, ze pocet prvku je vetsi nebo rovno zadanemu poctu.
		/// Upozorneni: v referenci je vzdy stejna inicialni hodnota.
		/// </summary>
		/// <param name="al"></param>
		/// <param name="length">nove pozadovane pocet</param>
		[HasTest("T1")]
		public static void IncreaseLength(this ArrayList al, int length) {
			// Pads with null. This resolves to the object overload below.
			IncreaseLength(al, length, null);
		}
		/// <summary>
		/// Zpusobi, ze pocet prvku je vetsi nebo rovno zadanemu poctu.
		/// Upozorneni: v referenci je vzdy stejna inicialni hodnota.
		/// </summary>
		/// <param name="al"></param>
		/// <param name="length">nove pozadovane pocet</param>
		/// <param name="defaultValue">implicitni hodnota</param>
		public static void IncreaseLength(this ArrayList al, int length, object defaultValue) {
			// Does nothing when length is at most Count, including negative lengths. Every added
			// slot gets the same defaultValue, so for a reference type all new items are one
			// shared object.
			for (int i = al.Count; i < length; i++) al.Add(defaultValue);
		}
		/// <summary>
		/// Zpusobi, ze pocet prvku je vetsi nebo rovno zadanemu poctu.
		/// Upozorneni: v referenci je vzdy stejna inicialni hodnota.
		/// </summary>
		/// <param name="al"></param>
		/// <param name="length">nove pozadovane pocet</param>
		/// <param name="defaultValue">implicitni hodnota</param>
		[HasTest("T1a")]
		public static void IncreaseLength<T>(this List<T> al, int length, T defaultValue) {
			for (int i = al.Count; i < length; i++) al.Add(defaultValue);
		}
		/// <summary>
		/// Zpusobi, ze pocet prvku je vetsi nebo rovno zadanemu poctu.
		/// Upozorneni: v referenci je vzdy stejna inicialni hodnota.
		/// </summary>
		/// <param name="al"></param>
		/// <param name="length">nove pozadovane pocet</param>
		[HasTest("T1a")]
		public static void IncreaseLength<T>(this List<T> al, int length) where T : new() {
			// One instance is created and shared by all added slots, not one per slot.
			T defaultValue = new T();
			IncreaseLength(al, length, defaultValue);
		}
		/// <summary>
		/// Zpusobi, ze pocet prvku je vetsi nebo rovno zadanemu poctu.
		/// </summary>
		/// <param name="al"></param>
		/// <param name="length">nove pozadovane pocet</param>
		public static void IncreaseLength(List<bool> al, int length) {
			// Not an extension method, so it must be called as ArrList.IncreaseLength(list, n).
			IncreaseLength(al, length, false);
		}
		/// <summary>
		/// Zpusobi, ze pocet prvku je vetsi nebo rovno zadanemu poctu.
		/// </summary>
		/// <param name="al"></param>
		/// <param name="length">nove pozadovane pocet</param>
		public static void IncreaseLength(List<int> al, int length) {
			IncreaseLength(al, length, 0);
		}
		/// <summary>
		/// Zpusobi, ze pocet prvku je vetsi nebo rovno zadanemu poctu.
		/// </summary>
		/// <param name="al"></param>
		/// <param name="length">nove pozadovane pocet</param>
		public static void IncreaseLength(List<long> al, int length) {
			IncreaseLength(al, length, 0L);
		}
		/// <summary>
		/// Zpusobi, ze pocet prvku je vetsi nebo rovno zadanemu poctu.
		/// Upozorneni: v referenci na string je vzdy stejna inicialni hodnota.
		/// Inicialni null, pozor, kdyz napisu tot, tak to nefunguje, kdyz vsak, <code>al.IncreaseLength(length, null);</code> nebo se syntaxi <code>al.IncreaseLength(length, (string)null)</code>, tak to funguje
		/// </summary>
		/// <param name="al"></param>
		/// <param name="length">nove pozadovane pocet</param>
		[HasTest("T1a")]
		public static void IncreaseLength(List<string> al, int length) {
			// string has no parameterless constructor, so the new() overload cannot serve it. null
			// is passed explicitly instead.
			IncreaseLength(al, length, null);
		}
		/// <summary>
		/// Zpusobi, ze pocet prvku je vetsi nebo rovno zadanemu poctu
		/// </summary>
		/// <param name="al"></param>
		/// <param name="length"></param>
		public static void Initialize(this ArrayList al, int length, object defaultValue) {
			al.IncreaseLength(length, defaultValue);
		}
		/// <summary>
		/// Zpusobi, ze pocet prvku je vetsi nebo rovno zadanemu poctu
		/// </summary>
		/// <param name="al"></param>
		/// <param name="length"></param>
		public static void Initialize<T>(this List<T> al, int length) where T : new() {
			// As in IncreaseLength, one instance fills every new slot.
			T defaultValue = new T();
			al.IncreaseLength(length, defaultValue);
		}
		/// <summary>
		/// Zpusobi, ze pocet prvku je vetsi nebo rovno zadanemu poctu
		/// </summary>
		/// <param name="al"></param>
		/// <param name="length"></param>
		public static void Initialize(this List<string> al, int length) {
			al.IncreaseLength(length, null);
		}
		/// <summary>
		/// Zpusobi, ze pocet prvku je vetsi nebo rovno zadanemu poctu
		/// </summary>
		/// <param name="al"></param>
		/// <param name="length"></param>
		public static void Initialize<T>(this List<T> al, int length, T defaultValue) {
			al.IncreaseLength(length, defaultValue);
		}
		/// <summary>
		/// Zpusobi, ze pocet prvku je vetsi nebo rovno zadanemu poctu.
		/// Pokud je pocet prvku vetsi, zkrati na length.
		/// </summary>
		/// <param name="al"></param>
		/// <param name="length">nove pozadovane pocet</param>
		[HasTest("T2")]
		public static void SetLength(this ArrayList al, int length) {
			// Padding uses null. A negative length skips this step and makes RemoveRange throw
			// ArgumentOutOfRangeException.
			if (al.Count < length) al.IncreaseLength(length);
			// For example, with Count 5 and length 3, RemoveRange(3, 2) drops the items at indexes
			// 3 and 4.
			if (al.Count > length) al.RemoveRange(length, al.Count - length);
		}
		/// <summary>
		/// Zpusobi, ze pocet prvku je vetsi nebo rovno zadanemu poctu.
		/// Pokud je pocet prvku vetsi, zkrati na length.
		/// </summary>
		/// <param name="al"></param>
		/// <param name="length">nove pozadovane pocet</param>
		[HasTest("T2a")]
		public static void SetLength<T>(this List<T> al, int length, T defaultValue) {
			// Pads with defaultValue. The negative-length rule is the same as in the ArrayList
			// version.
			if (al.Count < length) al.IncreaseLength(length, defaultValue);
			if (al.Count > length) al.RemoveRange(length, al.Count - length);
		}
		/// <summary>
		/// Metoda zkrati string.join() na list casti
		/// </summary>
		/// <param name="al"></param>
		/// <param name="separator"></param>
		/// <returns></returns>
		[HasTest("TJoin")]
		public static string Join(this ArrayList al, string separator) {
			// A null list yields null. Every element must be non-null, because ToString is called
			// on each one.
			if (al == null) return null;
			string[] tmp = new string[al.Count];
			for (int i = 0; i < al.Count; i++) tmp[i] = al[i].ToString();
			return string.Join(separator, tmp);
		}
		/// <summary>
		/// Metoda zkrati string.join() na list casti
		/// </summary>
		/// <param name="al"></param>
		/// <param name="separator"></param>
		/// <returns></returns>
		[HasTest("TJoinListInt, TJoinListString")]
		public static string Join<T>(this List<T> al, string separator) {
			if (al == null) return null;
			string[] tmp = new string[al.Count];
			for (int i = 0; i < al.Count; i++) tmp[i] = al[i].ToString();
			return string.Join(separator, tmp);
		}
		/// <summary>
		/// Metoda zkrati string.join() na list casti
		/// </summary>
		/// <param name="al"></param>
		/// <param name="separator"></param>
		/// <returns></returns>
		[HasTest("TJoinListStringS")]
		public static string Join(this List<string> al, string separator) {
			if (al == null) return null;
			// string.Join renders null elements as empty, so unlike the generic overload, null
			// items are allowed here.
			return string.Join(separator, al.ToArray());
		}

		[HasTest("T3")]
		public static void RemoveAll(this ArrayList al, Object o) {
			if (al == null) return;
			// Remove drops only the first match by Equals, so the loop repeats until a pass
			// removes nothing. Each pass rescans the list.
			int s = 0;
			do {
				s = al.Count;
				al.Remove(o);
			} while (al.Count < s);
		}
		[HasTest("T3a")]
		public static void RemoveAll<T>(this List<T> al, T o) {
			if (al == null) return;
			int s = 0;
			do {
				s = al.Count;
				al.Remove(o);
			} while (al.Count < s);
		}
	}
}
