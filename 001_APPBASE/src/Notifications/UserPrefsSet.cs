/*
 * Gives subclasses typed, per-user preference objects that are held in memory, while the storage
 * itself is left to three abstract members. GetPreference builds a cache key from the user id, the
 * runtime type name of the default value and a slot number. On a miss it reads the stored string,
 * XML-deserializes it, falls back to the default, and caches the result with a sliding duration.
 * When the entry leaves the cache, BeforeCacheRemove parses the key back and writes the serialized
 * value through SetVariable, so values are saved on eviction, not on read.
 */
using System;
using GalviRen;
using Bet.WebUtils;
using System.Web.Caching;
using System.Text.RegularExpressions;

namespace Bet.AppBase
{
    /// <summary>
    /// Z teto tridy se odvozuji predvolby pro uzivatele.
    /// Data se ukladaji do cache a pokud se z ni odstrani, ulozi se pres SetVariable.
    /// </summary>
    public abstract class AUserPrefsSet
    {
		#region konstanty a promenne
        protected int _userID;
		/// <summary>
		/// Duration handed to CacheManager.SaveSliding by the GetPreference overloads that take
		/// none.
		/// </summary>
		protected static TimeSpan _cacheDuration { get { return TimeSpan.FromMinutes(15); } }
        #endregion
        #region Konstruktor
        protected AUserPrefsSet(int userID)
        {
            _userID = userID;
        }
        #endregion
        #region Abstract methods - tyto metody musi prepsat potomci
        protected abstract string GetVariable (int userID, string varName, int varIdx);
        protected abstract void SetVariable (int userID, string varName, int varIdx, string value);
        protected abstract void ClearAll(int userID);
        #endregion
        #region protected metody...

		protected object GetPreference(object defaultValue)
		{
			return GetPreference(defaultValue, 0);
		}

        protected object GetPreference(object defaultValue, TimeSpan cacheDuration)
        {
            return GetPreference(defaultValue, 0, cacheDuration);
        }

        protected object GetPreference(object defaultValue, int number)
        {
			return GetPreference(defaultValue, number, _cacheDuration);
        }

		/// <summary>
		/// defaultValue must not be null, because its runtime type names both the cache key and the
		/// stored variable. Each type therefore has one stored value per slot number and user.
		/// </summary>
		protected object GetPreference(object defaultValue, int number, TimeSpan cacheDuration)
        {
			object o = Bet.AppBase.CacheManager.Get(GetCacheKey(_userID, defaultValue.GetType(), number));
			if (o == null)
            {
                Type t = defaultValue.GetType();
                string val = GetVariable(_userID, t.Name, number);
                // A null or empty stored string means nothing was saved, and the default is used.
                if (val != null && val != "")
                {
                    try
                    {
                        o = Serialization.XmlDeserialize(val, t);
                    }
                    catch (Exception ex)
                    {
						ErrorStruct es = new ErrorStruct(GalviRen.ErrType.Chyba, "chyba pri nacitani UserPrefs",
							string.Format("{0}.{1}", t.Name, number), ex);
                        ErrorHandler.Current.EvidujChybu(es);
                    }
                }
				// Still null both when nothing is stored and when deserialization failed, so a bad
				// stored value reverts to defaultValue after being logged.
				if (o == null) //tohle je i pri chybe...
                {
					o = defaultValue;
                }
                TestSerialization(o);
				// BeforeCacheRemove is passed as the removal callback, and it is what later
				// persists the value.
				CacheManager.SaveSliding(GetCacheKey(_userID, defaultValue.GetType(), number), o, cacheDuration, CacheItemPriority.Normal, BeforeCacheRemove);
            }
			return o;
        }

        private static void TestSerialization(object o)
        {
        }

        /// <summary>
        /// Key layout is UserPrefs.{type}.{number}.{user}, e.g. UserPrefs.Layout.0.42.
        /// BeforeCacheRemove relies on this order of dot-separated parts.
        /// </summary>
        protected static string GetCacheKey(int userID, Type typ, long number)
        {
            return "UserPrefs." + typ.Name + "." + number.ToString() + "." + userID.ToString();
        }


        protected void BeforeCacheRemove(string key, object value, CacheItemRemovedReason reason)
        {
            try
            {
                // For UserPrefs.Layout.0.42 the parts are UserPrefs, Layout, 0 and 42, giving
                // variable name Layout, index 0 and user 42.
                string[] keyParts = key.Split('.');
                int localUserId = Conv.ToInt(keyParts[3]);
                int varidx = Conv.ToInt(keyParts[2]);
                SetVariable(localUserId, keyParts[1], varidx, Serialization.XmlSerialize(value));
            }
            catch (Exception ex)
            {
				// Failures are logged with ErrType.Varovani and not rethrown; the message holds
				// the key and the removal reason on separate lines.
				string txt = string.Format("{1}{0}{2}", Environment.NewLine, key, reason);
				ErrorStruct es = new ErrorStruct(GalviRen.ErrType.Varovani, "UserPrefs.BeforeCacheRemoveNumber", txt, ex);
                ErrorHandler.Current.EvidujChybu(es);
            }
        }


        #endregion
        #region public metody
        public void ClearAllPreferences()
        {
            // The pattern matches the keys of every user, not only _userID, since the user id is
            // the last key part. ClearAll then clears this user's stored variables.
            CacheUtils.ClearCache(new Regex("^UserPrefs."));
            ClearAll(_userID);
        }
        #endregion
    }
}
