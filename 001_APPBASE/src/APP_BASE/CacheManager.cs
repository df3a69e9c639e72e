using System;
using System.Text.RegularExpressions;
using System.Collections;

using System.Web.Caching;

namespace Bet.AppBase
{
	/// <summary>
	/// Stará se o nastavení a získávání dat z ASP.NET cache.
	/// </summary>
	public class CacheManager
	{
		#region members

		protected static Cache cache;

		#endregion

		#region ctor

		/// <summary>
		/// Staticka class - no instance creatable
		/// </summary>
		protected CacheManager() { }

		/// <summary>
		/// Provede nezbytne inicializace pro praci se systemovou cache
		/// </summary>
		/// <param name="c"></param>
		internal static void Inicialize(Cache c)
		{
			cache = c;
		}
		#endregion

		#region public methods

		/// <summary>
		/// Pokusí se vrátit z cache položku navázanou na zadaný klíč.
		/// </summary>
		/// <param name="key">Klíč položky.</param>
		/// <returns>Položka z cache.</returns>
		public static object Get(string key)
		{
			return cache[key];
		}
		/// <summary>
		/// Pokusí se vrátit z cache položku navázanou na zadaný klíč a subklíč.
		/// </summary>
		/// <param name="key">Klíč položky.</param>
		/// <param name="subKey">SubKlíč položky.</param>
		/// <returns>Položka z cache.</returns>
		public static object Get(string key, long subKey)
		{
			return Get(key + "-" + subKey);
		}

		/// <summary>
		/// Uloží položku s navázaným uživatelským klíčem do cache na určitou dobu.
		/// </summary>
		/// <param name="key">Klíč pod kterým se položka schová.</param>
		/// <param name="value">Položka</param>
		/// <param name="slideExpiration">Doba, po kterou se položka udržuje.</param>
		public static void SaveSliding(string key, object value, TimeSpan slideExpiration)
		{
			cache.Insert(key, value, null, DateTime.MaxValue, slideExpiration);
		}
		/// <summary>
		/// Uloží položku s navázaným uživatelským klíčem do cache na určitou dobu.
		/// </summary>
		/// <param name="key">Klíč pod kterým se položka schová.</param>
		/// <param name="value">Položka</param>
		/// <param name="slideExpiration">Doba, po kterou se položka udržuje.</param>
		/// <param name="priority">Priorita položka ve srovnání s ostatními cache položkami</param>
		public static void SaveSliding(string key, object value, TimeSpan slideExpiration, CacheItemPriority priority)
		{
			cache.Insert(key, value, null, DateTime.MaxValue, slideExpiration, priority, null);
		}
		/// <summary>
		/// Uloží položku s navázaným uživatelským klíčem do cache na určitou dobu.
		/// </summary>
		/// <param name="key">Klíč pod kterým se položka schová.</param>
		/// <param name="value">Položka</param>
		/// <param name="slideExpiration">Doba, po kterou se položka udržuje.</param>
		/// <param name="priority">Priorita položka ve srovnání s ostatními cache položkami</param>
		/// <param name="onUpdate">Delegát volaný, pokud dojde k vymazání položky z cache</param>
		public static void SaveSliding(string key, object value, TimeSpan slideExpiration, CacheItemPriority priority, CacheItemRemovedCallback onUpdate)
		{
			cache.Insert(key, value, null, DateTime.MaxValue, slideExpiration, priority, onUpdate);
		}
		/// <summary>
		/// Uloží položku s navázaným uživatelským klíčem do cache na určitou dobu.
		/// </summary>
		/// <param name="key">Klíč pod kterým se položka schová.</param>
		/// <param name="subKey">Klíč pod kterým se položka schová.</param>
		/// <param name="value">Položka</param>
		/// <param name="slideExpiration">Doba, po kterou se položka udržuje.</param>
		public static void SaveSliding(string key, long subKey, object value, TimeSpan slideExpiration)
		{
			SaveSliding(key + "-" + subKey, value, slideExpiration);
		}
		/// <summary>
		/// Uloží položku s navázaným uživatelským klíčem do cache na určitou dobu.
		/// </summary>
		/// <param name="key">Klíč pod kterým se položka schová.</param>
		/// <param name="subKey">Klíč pod kterým se položka schová.</param>
		/// <param name="value">Položka</param>
		/// <param name="slideExpiration">Doba, po kterou se položka udržuje.</param>
		/// <param name="priority">Priorita položka ve srovnání s ostatními cache položkami</param>
		public static void SaveSliding(string key, long subKey, object value, TimeSpan slideExpiration, CacheItemPriority priority)
		{
			SaveSliding(key + "-" + subKey, value, slideExpiration, priority);
		}
		/// <summary>
		/// Uloží položku s navázaným uživatelským klíčem do cache na určitou dobu.
		/// </summary>
		/// <param name="key">Klíč pod kterým se položka schová.</param>
		/// <param name="subKey">Klíč pod kterým se položka schová.</param>
		/// <param name="value">Položka</param>
		/// <param name="slideExpiration">Doba, po kterou se položka udržuje.</param>
		/// <param name="priority">Priorita položka ve srovnání s ostatními cache položkami</param>
		/// <param name="onUpdate">Delegát volaný, pokud dojde k vymazání položky z cache</param>
		public static void SaveSliding(string key, long subKey, object value, TimeSpan slideExpiration, CacheItemPriority priority, CacheItemRemovedCallback onUpdate)
		{
			SaveSliding(key + "-" + subKey, value, slideExpiration, priority, onUpdate);
		}

		/// <summary>
		/// Uloží položku s navázaným uživatelským klíčem do cache do určitého data.
		/// </summary>
		/// <param name="key">Klíč pod kterým se položka schová.</param>
		/// <param name="value">Položka</param>
		/// <param name="expiration">Datum, kdy se položka z cache vymaže.</param>
		public static void Save(string key, object value, DateTime expiration)
		{
			Save(key, value, expiration, CacheItemPriority.Normal, null);
		}
		/// <summary>
		/// Uloží položku s navázaným uživatelským klíčem do cache do určitého data.
		/// </summary>
		/// <param name="key">Klíč pod kterým se položka schová.</param>
		/// <param name="value">Položka</param>
		/// <param name="expiration">Datum, kdy se položka z cache vymaže.</param>
		/// <param name="priority">Priorita položka ve srovnání s ostatními cache položkami</param>
		public static void Save(string key, object value, DateTime expiration, CacheItemPriority priority)
		{
			Save(key, value, expiration, priority, null);
		}
		/// <summary>
		/// Uloží položku s navázaným uživatelským klíčem do cache do určitého data.
		/// </summary>
		/// <param name="key">Klíč pod kterým se položka schová.</param>
		/// <param name="value">Položka</param>
		/// <param name="expiration">Datum, kdy se položka z cache vymaže.</param>
		/// <param name="priority">Priorita položka ve srovnání s ostatními cache položkami</param>
		/// <param name="onUpdate">Delegát volaný, pokud dojde k vymazání položky z cache</param>
		public static void Save(string key, object value, DateTime expiration, CacheItemPriority priority, CacheItemRemovedCallback onUpdate)
		{
			cache.Insert(key, value, null, expiration, TimeSpan.Zero, priority, onUpdate);
		}
		/// <summary>
		/// Uloží položku s navázaným uživatelským klíčem do cache do určitého data.
		/// </summary>
		/// <param name="key">Klíč pod kterým se položka schová.</param>
		/// <param name="subKey">Klíč pod kterým se položka schová.</param>
		/// <param name="value">Položka</param>
		/// <param name="expiration">Datum, kdy se položka z cache vymaže.</param>
		public static void Save(string key, long subKey, object value, DateTime expiration)
		{
			Save(key + "-" + subKey, value, expiration, CacheItemPriority.Normal, null);
		}
		/// <summary>
		/// Uloží položku s navázaným uživatelským klíčem do cache do určitého data.
		/// </summary>
		/// <param name="key">Klíč pod kterým se položka schová.</param>
		/// <param name="subKey">Klíč pod kterým se položka schová.</param>
		/// <param name="value">Položka</param>
		/// <param name="expiration">Datum, kdy se položka z cache vymaže.</param>
		/// <param name="priority">Priorita položka ve srovnání s ostatními cache položkami</param>
		public static void Save(string key, long subKey, object value, DateTime expiration, CacheItemPriority priority)
		{
			Save(key + "-" + subKey, value, expiration, priority, null);
		}
		/// <summary>
		/// Uloží položku s navázaným uživatelským klíčem do cache do určitého data.
		/// </summary>
		/// <param name="key">Klíč pod kterým se položka schová.</param>
		/// <param name="subKey">Klíč pod kterým se položka schová.</param>
		/// <param name="value">Položka</param>
		/// <param name="expiration">Datum, kdy se položka z cache vymaže.</param>
		/// <param name="priority">Priorita položka ve srovnání s ostatními cache položkami</param>
		/// <param name="onUpdate">Delegát volaný, pokud dojde k vymazání položky z cache</param>
		public static void Save(string key, long subKey, object value, DateTime expiration, CacheItemPriority priority, CacheItemRemovedCallback onUpdate)
		{
			Save(key + "-" + subKey, value, expiration, priority, onUpdate);
		}

		/// <summary>
		/// Odstraní položku s navázaným klíčem z cache.
		/// </summary>
		/// <param name="key">Klíč pod kterým se položka schová.</param>
		/// <param name="subKey">SubKlíč pod kterým se položka schová.</param>
		public static void Remove(string key, long subKey)
		{
			Remove(key + "-" + subKey);
		}
		/// <summary>
		/// Odstraní položku s navázaným klíčem z cache.
		/// </summary>
		/// <param name="key">Klíč pod kterým se položka schová.</param>
		public static void Remove(string key)
		{
			cache.Remove(key);
		}

		/// <summary>
		/// Odstraní z cache všecny položky deljší stringu v key
		/// </summary>
		/// <param name="key"></param>
		public static void RemoveSubset(string key)
		{
			string begin = key + "-";
			foreach (DictionaryEntry d in CacheUtils.GetCacheContent(cache))
			{
				System.String k = (System.String)d.Key;
				if (k == key | k.StartsWith(begin)) { cache.Remove(k); }
			}
		}

		public static Hashtable GetCacheContent(Regex re)
		{
			return CacheUtils.GetCacheContent(cache, re);
		}

		public static void ClearCache()
		{
			CacheUtils.ClearCache(cache);
		}

		public static void ClearCache(Regex re)
		{
			CacheUtils.ClearCache(cache, re);
		}
		#endregion
	}
}
