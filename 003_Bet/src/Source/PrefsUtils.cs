/*
 * Stores each user's preference objects as serialized XML in Pref elements of the users data file
 * and caches them in the ASP.NET cache. GetPreference looks up the cache by a key built from the
 * preference name, subName and user ID. On a miss it reads the stored XML through GetVariable,
 * deserializes it to the default value's type or falls back to the default, and caches the result
 * with sliding expiration. When the cache drops the entry, BeforeCacheRemove writes it back
 * through SetVariable. SetVariable records creation and expiry times, saves the file and then
 * purges expired Pref elements for all users.
 */
using System;
using System.Xml;
using Bet.AppBase;
using System.Web;
using System.Web.Caching;
using GalviRen;

namespace Bet.JellyPot
{
	public class PrefsUtils
	{
		#region VAR_INASSING
		/// <summary>
		/// Returns the stored inner XML of the matching Pref, or an empty string when the user or
		/// the Pref is missing. A null or empty subName matches on name alone; otherwise both
		/// attributes must match.
		/// </summary>
		protected internal static string GetVariable(int userID, IPref defaultValue)
		{
			XmlDocument xDoc = UserDbUtils.GetUsersXDoc();
			XmlElement xRoot = GetUserElement(xDoc, userID);
			if (xRoot == null) return "";

			XmlNode xSetting;
			if (defaultValue.subName == null || defaultValue.subName == "")
				xSetting = xRoot.SelectSingleNode(
					String.Format("./Pref[@name=\"{1}\"]", userID, defaultValue.name));
			else xSetting = xRoot.SelectSingleNode(
					String.Format("./Pref[@name=\"{1}\" and @subName=\"{2}\"]",
					userID, defaultValue.name, defaultValue.subName));

			if (xSetting != null) return xSetting.InnerXml;

			return "";
		} //VarNaplnKonfig
		/// <summary>
		/// Creates or updates the matching Pref; when innerXml is null, the preference object
		/// itself is serialized. TimeSpan.MaxValue stores validTo as "unbounded". A positive
		/// duration stores creation time plus duration: created at 10:00 with 2 hours gives a
		/// validTo of 12:00. A zero or negative duration returns before anything is saved to the
		/// file.
		/// </summary>
		protected internal static void SetVariable(int userID, IPref value, string innerXml = null)
		{
			XmlDocument xDoc = UserDbUtils.GetUsersXDoc();
			XmlElement xRoot = GetUserElement(xDoc, userID);
			if (xRoot == null) return;

			// dané konfigurační jméno
			XmlElement xSetting;

			if (value.subName == null || value.subName == "")
				xSetting = (XmlElement)xRoot.SelectSingleNode(
					String.Format("./Pref[@name=\"{1}\"]", userID, value.name));
			else xSetting = (XmlElement)xRoot.SelectSingleNode(
					String.Format("./Pref[@name=\"{1}\" and @subName=\"{2}\"]",
					userID, value.name, value.subName));

			if (xSetting == null)
			{
				xSetting = xDoc.CreateElement("Pref");
				xRoot.AppendChild(xSetting);
			} //pokud neexistuje, vytvoříme jej

			DateTime createTime = DateTime.Now;
			xSetting.SetAttribute("name", value.name);
			XmlUtils.SetNotEmptyAttribute(xSetting, "subName", value.subName);
			xSetting.SetAttribute("createTime", XmlUtils.FormatCzDateTime(createTime));
			DateTime validTo = createTime;
			if (value.dbDuration == System.TimeSpan.MaxValue)
				xSetting.SetAttribute("validTo", "unbounded");
			else if (value.dbDuration.Ticks > 0)
			{
				validTo += value.dbDuration;
				xSetting.SetAttribute("validTo",
					XmlUtils.FormatCzDateTime(validTo));
			} //nastavení validity
			else if (value.dbDuration.Ticks <= 0) return; // neukládá se
			// serializace inner xml objektu
			xSetting.InnerXml = innerXml ?? Serialization.XmlSerialize(value);
			// The file is saved before the purge, and RemoveUnvalidPrefs loads the users document
			// again and saves it a second time.
			DbXUtils.SaveXmlFile(DbXUtils.DataFile.Users, xDoc);
			RemoveUnvalidPrefs();
		} //VarNastavKonfig
		#endregion

		#region auxilary protected
		/// <summary>
		/// User ID 0 maps to the AnonymousAdmin element, and other IDs select the User element with
		/// that userID attribute. The result is null when no element exists, which callers treat as
		/// nothing to read, write or remove.
		/// </summary>
		private static XmlElement GetUserElement(XmlDocument xDoc, int userID)
		{
			XmlNode xRoot = null;
			if (userID == 0)
				xRoot = xDoc.SelectSingleNode("/JellyPotData/Users/AnonymousAdmin");
			else
			{
				xRoot = xDoc.SelectSingleNode(
						String.Format("/JellyPotData/Users/User[@userID=\"{0}\"]",
						userID));
			}

			return (XmlElement)xRoot;
		} //getUserElement
		/// <summary>
		/// Drops every Pref under any user whose validTo is not "unbounded" and lies before now,
		/// then saves the file.
		/// </summary>
		protected static void RemoveUnvalidPrefs()
		{
			XmlDocument xDoc = UserDbUtils.GetUsersXDoc();
			XmlNodeList xPrefs = xDoc.SelectNodes("/JellyPotData/Users//Pref");

			foreach (XmlNode xPref in xPrefs)
			{
				string validTo = XmlUtils.Attribute(xPref, "validTo");
				if (validTo != "unbounded" && XmlUtils.ParseDate(validTo) < DateTime.Now)
				{
					xPref.ParentNode.RemoveChild(xPref);
				}
			} //foreach

			DbXUtils.SaveXmlFile(DbXUtils.DataFile.Users, xDoc);
		}
		/// <summary> Odstraní všechny preference daného uživatele.</summary>
		protected internal static void RemoveUserPrefs(int userID)
		{
			XmlDocument xDoc = UserDbUtils.GetUsersXDoc();
			XmlElement xRoot = GetUserElement(xDoc, userID);
			if (xRoot == null) return;

			XmlNode xPref;
			// Queries again for the first Pref after each removal, so no node list is walked while
			// it changes.
			while ((xPref = xRoot.SelectSingleNode("./Pref")) != null)
				xRoot.RemoveChild(xPref);

			DbXUtils.SaveXmlFile(DbXUtils.DataFile.Users, xDoc);
		}
		#endregion

		protected PrefsUtils() { }

		#region CacheInnerUse
		/// <summary>
		/// The key joins the prefix, name, subName and user ID with '.': name "grid", subName
		/// "main" and user 7 give "prefix.grid.main.7". Dots are rejected in name and subName so
		/// BeforeCacheRemove can split the key by position. subName must be non-null here, so an
		/// empty string stands for no subName.
		/// </summary>
		protected static string GetCacheKey(int userID, IPref value)
		{
			if (value == null) throw new ArgumentException("value");
			if (value.name == null) throw new ArgumentNullException(
				"value", "IPref.name must be not null value.");
			if (value.subName == null) throw new ArgumentNullException(
				"value", "IPref.subName must be not null value.");	
			if (value.name.IndexOf(".") > -1) throw new ArgumentException(
				"IPref.name must not contains char '.'", "value");
			if (value.subName.IndexOf(".") > -1) throw new ArgumentException(
				"IPref.subName must not contains char '.'", "value");

			return Ca.UserPrefs + "." + value.name + "." + value.subName + "." +
				userID.ToString();
		}
		/// <summary>
		/// Vraci preference daneho uzivatele z DB se zvysenim casu, do kdy plati a
		/// umisteni na cache pro upravu.
		/// </summary>
		/// <param name="userID">user id</param>
		/// <param name="defaultValue">default value if there is not the pref
		/// in memory or in dB.</param>
		/// <remarks>You have to assigne IPref.dbDuration and IPref.cacheDuration manualy.</remarks>
		public static IPref GetPreference(int userID, IPref defaultValue)
		{
			string key = GetCacheKey(userID, defaultValue);
			IPref value = (IPref)HttpContext.Current.Cache[key];
			// nacteni preferrences z databaze nebolo-li k dispozici v cache
			// do databaze se naplnuji cache daneho uzivatele i vsech ostatnich dostupnych
			// pri deaktivaci daneho prvku v cache
			if (value == null)
			{
				string varVal = GetVariable(userID, defaultValue);
				if (varVal != "")
				{
					try
					{
						// A deserialization failure is logged as fatal, and the default value is
						// used instead.
						value = (IPref)Serialization.XmlDeserialize(varVal,
							defaultValue.GetType());
					}
					catch (Exception ex)
					{
						ErrorStruct es = new ErrorStruct(ErrType.Fatal,
							"chyba pri nacitani SingleUserPrefs", "", ex);
						ErrorUtils.EvidujChybu(es);
					} // chyba při načítání dat
				} // načítání z databáze
				// The cache entry has no absolute expiry and lapses after cacheDuration without
				// access. Its removal callback then persists the value.
				if (value == null) value = defaultValue;

				// ukládání do cache (při neaktivačním zrušení se ukládání do databáze)
				HttpContext.Current.Cache.Insert(key, value, null, System.DateTime.MaxValue,
					defaultValue.cacheDuration, CacheItemPriority.Normal,
					new CacheItemRemovedCallback(BeforeCacheRemove));
			}
			// Callers get the cached object itself, so changes they make to it are what
			// BeforeCacheRemove later writes to the file.
			return value;
		} //GetPreferences (single user)

		/// <summary>
		/// Index 3 of the split key is the user ID when the prefix contains no '.'. Only
		/// preferences with a positive dbDuration are written back. Any exception is logged with
		/// the key and the removal reason instead of leaving the cache callback.
		/// </summary>
		protected static void BeforeCacheRemove(string key, object value, CacheItemRemovedReason reason)
		{
			try
			{
				IPref prefs = (IPref)value;
				string[] str = key.Split(new char[] { '.' });
				if (prefs.dbDuration > TimeSpan.Zero)
					SetVariable(Conv.ToInt(str[3]), prefs);
			}
			catch (Exception ex)
			{
				string err = string.Format("{1}{0}{2}", Environment.NewLine, key, reason);
				ErrorStruct es = new ErrorStruct(ErrType.RegularError,
					"UserPrefs.BeforeCacheRemove", err, ex);
				ErrorUtils.EvidujChybu(es);
			} //save exception
		} //BeforeCacheRemove
		#endregion
	} //PrefsUtils
}
