/*
 * Caches data parsed from the site configuration in one object held by the AppBase CacheManager,
 * with a sliding expiration of Glob.CacheDuration, so after expiry the next access starts with an
 * empty object. Callers store types through SaveType, while roots, languages and formats are built
 * lazily on first request. Each lazy build runs under its own static lock and checks for null
 * again inside the lock. GetType only reads an existing cache object and returns null when none
 * exists, whereas the other accessors create the object when needed.
 */
using System.Collections.Generic;
using BetAppBase = Bet.AppBase;

namespace Bet.JellyPot
{
	/// <summary>
	/// Slouzi k cachovani veskerych dat ze SiteConfigu, mohou se cachovat jen s primym vstupem, ktery lze pouzit i pri spusteni (konstrukci aplikace).
	/// </summary>
	internal class SiteConfigCacheObject
	{

		private static object lockMain = new object();
		private static object lockRoots = new object();
		private static object lockLangs = new object();
		private static object lockFormats = new object();

		private Dictionary<string, CmsVarType> hTypes;
		private Dictionary<string, SiteRootElements.IRootElement> hRoots;
		private Dictionary<string, LangDefinition> hLangs;
		private string[] langs;
		private Dictionary<string, FormatInfo> hFormats;

		#region LEVEL 2 ACCESS METHODS
		private static SiteConfigCacheObject GetCacheObject()
		{
			return (SiteConfigCacheObject)BetAppBase.CacheManager.Get(Ca.SiteConfigCache);
		}

		private static SiteConfigCacheObject EnsureCacheObject()
		{
			SiteConfigCacheObject retVal = (SiteConfigCacheObject) BetAppBase.CacheManager.Get(Ca.SiteConfigCache);
			if (retVal != null)
				return retVal;

			lock (lockMain)
			{
				if (retVal == null)
				{
					retVal = new SiteConfigCacheObject();
					BetAppBase.CacheManager.SaveSliding(Ca.SiteConfigCache, retVal, Glob.CacheDuration);
				}
			}

			return retVal;
		}
		#endregion

		#region LEVEL 1 ACCESS METHODS
		internal static CmsVarType GetType(string key)
		{
			SiteConfigCacheObject tmp = GetCacheObject();
			if (tmp != null)
			{
				// hTypes is locked on itself because SaveType may write to it concurrently; a
				// missing key and a missing cache object both give null.
				lock (tmp.hTypes)
				{
					if (tmp.hTypes.ContainsKey(key))
						return tmp.hTypes[key];
				}
			}

			return null;
		}

		internal static void SaveType(string key, CmsVarType type)
		{
			SiteConfigCacheObject tmp = EnsureCacheObject();
			lock (tmp.hTypes)
			{
				tmp.hTypes[key] = type;
			}
		}

		internal static SiteRootElements.IRootElement GetRootObject(string name)
		{
			SiteConfigCacheObject tmp = EnsureCacheObject();
			if (tmp.hRoots == null)
			{
				lock (lockRoots)
				{
					// Second check inside the lock: another thread may have parsed the roots while
					// this one waited.
					if (tmp.hRoots == null)
						tmp.ParseRoots();
				}
			}

			if (tmp.hRoots.ContainsKey(name))
				return tmp.hRoots[name];
			else
				return null;
		}

		internal static LangDefinition GetLang(string name)
		{
			SiteConfigCacheObject tmp = EnsureCacheObject();
			tmp.EnsureLangs();
			// Lookup uses the lowercased name, and an unknown name returns null.
			name = name.ToLower();

			if (!tmp.hLangs.ContainsKey(name))
				return null;

			return tmp.hLangs[name];
		}

		internal static LangDefinition[] GetLangs()
		{
			SiteConfigCacheObject tmp = EnsureCacheObject();
			tmp.EnsureLangs();

			List<LangDefinition> definitions = new List<LangDefinition>();
			// langs keeps the definitions in the order GetAllDefinitionsForCache returned them,
			// which the dictionary alone does not guarantee.
			foreach (string n in tmp.langs)
			{
				definitions.Add(tmp.hLangs[n]);
			}

			return definitions.ToArray();
		}

		internal static FormatInfo GetFormat(string name)
			{
			SiteConfigCacheObject tmp = EnsureCacheObject();
			tmp.EnsureFormats();

			if (!tmp.hFormats.ContainsKey(name))
				return null;

			return tmp.hFormats[name];
			}
		#endregion



		internal SiteConfigCacheObject()
		{
			hTypes = new Dictionary<string, CmsVarType>();
		}

		private void ParseRoots()
		{
			Dictionary<string, SiteRootElements.IRootElement> hash = new Dictionary<string, SiteRootElements.IRootElement>();
			SiteRootElements.IRootElement[] rootObjs = SiteRootElements.ParseRoots();
			foreach (SiteRootElements.IRootElement ro in rootObjs)
			{
				// A later root with the same name replaces an earlier one.
				hash[ro.name] = ro;
			}

			hRoots = hash;
		}

		private void EnsureLangs()
		{
			if (hLangs != null)
				return;

			lock (lockLangs)
			{
				if (hLangs != null)
					return;

				LangDefinition[] defs = LangDefinition.GetAllDefinitionsForCache();

				Dictionary<string, LangDefinition> hash = new Dictionary<string, LangDefinition>();
				List<string> tmpLangs = new List<string>();

				foreach (LangDefinition def in defs)
				{
					hash[def.lang.name] = def;
					tmpLangs.Add(def.lang.name);
				}

				// hLangs is assigned last, after langs is filled, because the unlocked check at
				// the top looks only at hLangs.
				langs = tmpLangs.ToArray();
				hLangs = hash;
			}
		}

		private void EnsureFormats()
			{
			if (hFormats != null)
				return;

			lock (lockFormats)
			{
				if (hFormats != null)
					return;

				FormatInfo[] fs = FormatInfo.GetFormatsForCache();

				Dictionary<string, FormatInfo> hash = new Dictionary<string, FormatInfo>();

				foreach (FormatInfo f in fs)
				{
					hash[f.formatName] = f;
				}

				hFormats = hash;
			}
			}
	}
}
