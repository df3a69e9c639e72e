/*
 * Collection of UserInfo entries built from the users XML document, with a lazily built index from
 * user ID to list position. Each static selector reads every User element, decodes its rights
 * attribute and adds the entries its filter accepts. A missing document or node list yields an
 * empty collection. GetById builds the index on first use, and AfterSort discards it because
 * sorting changes positions.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using GalviRen;
using Bet.Xml;

namespace Bet.JellyPot 
{
	[Serializable()]
	public class UserInfoCol : IAColSortable<UserInfo>
	{
		// On first EnsureIndexes call, Dictionary is initialized

		protected Dictionary<int, int> _hUserId;


		///////////////////////////// PUBLIC: INDEXED QUERIES ////////////////////////////

		public UserInfo GetById(int userID)
		{
			EnsureIndexes();

			if (!_hUserId.ContainsKey(userID)) return null;
			// Returns null for an unknown ID rather than throwing.
			return _al[_hUserId[userID]];
		}

		//////////////////////////////////// INTERNAL ////////////////////////////////////

		protected void Add(UserInfo uInfo)
		{
			// Does not reset the index. In this class it is called only while the static selectors
			// fill a new collection, before any lookup.
			_al.Add(uInfo);
		}

		protected override void AfterSort()
		{
			// Index positions are stale after a sort, so the index is cleared and rebuilt on the
			// next lookup.
			_hUserId = null;
		}
 
		protected void EnsureIndexes()
		{
			if (_hUserId == null)
				CreateIndexes();
		}

		protected void CreateIndexes()
		{
			int a;
			_hUserId = new Dictionary<int, int>();
			for (a = 0; a < _al.Count; a++)
					_hUserId[_al[a].userID] = a;
		}
		
		protected UserInfoCol()
		{
			_al = new List<UserInfo>();
		}
		

		//////////////////////////////// STATIC SELECTS ////////////////////////////////

		public static UserInfoCol GetAll(bool omitGuests)
		{
			UserInfoCol resCol = new UserInfoCol();
			XmlDocument xDoc = UserDbUtils.GetUsersXDoc();
			if (xDoc == null) return resCol;

			XmlNodeList xNodes = xDoc.DocumentElement.SelectNodes("/JellyPotData/Users/User");
			if (xNodes == null) return resCol;
			
			foreach(XmlElement xNode in xNodes)
			{
				Rights rig = new Rights(Conv.ToInt(xNode.GetAttribute("rights")));
				if (!omitGuests || !rig.isGuest)
					resCol.Add(new UserInfo((XmlDataElement)xNode));
			}

			return resCol;
		}


		public static UserInfoCol GetEditors(bool omitGuests)
		{
			UserInfoCol resCol = new UserInfoCol();
			XmlDocument xDoc = UserDbUtils.GetUsersXDoc();
			if (xDoc == null) return resCol;

			XmlNodeList xNodes = xDoc.DocumentElement.SelectNodes("/JellyPotData/Users/User");
			if (xNodes == null) return resCol;
			
			foreach(XmlElement xNode in xNodes)
			{
				Rights rig = new Rights(Conv.ToInt(xNode.GetAttribute("rights")));

				// Guests are filtered as in GetAll, and system administrators are always excluded.
				if (!omitGuests || !rig.isGuest)
					if (!rig.isSysAdmin)
						resCol.Add(new UserInfo((XmlDataElement)xNode));
			}

			return resCol;
		}

		public static UserInfoCol GetGuests()
		{
			UserInfoCol resCol = new UserInfoCol();
			XmlDocument xDoc = UserDbUtils.GetUsersXDoc();
			if (xDoc == null) return resCol;

			XmlNodeList xNodes = xDoc.DocumentElement.SelectNodes("/JellyPotData/Users/User");
			if (xNodes == null) return resCol;
			
			foreach(XmlElement xNode in xNodes)
			{
				Rights rig = new Rights(Conv.ToInt(xNode.GetAttribute("rights")));
				
				// Only users whose rights mark them as guests are kept.
				if (rig.isGuest)
					resCol.Add(new UserInfo((XmlDataElement)xNode));
			}

			return resCol;

		}
	}
}
