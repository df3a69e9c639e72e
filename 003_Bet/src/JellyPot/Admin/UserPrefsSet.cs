using System;
using Bet.AppBase;
using GalviRen;

namespace Bet.JellyPot.Admin
{
	/// <summary> Předvolby uživatele administrace. Ukládají se jako Pref u uživatele v datovém souboru uživatelů.</summary>
	public class UserPrefsSet : AUserPrefsSet
	{
		/// <summary> Konstruktor</summary>
		public UserPrefsSet(int userID) : base(userID) { }

		/// <summary> Rozložení hlavní stránky administrace.</summary>
		public MainAdmin mainAdmin
		{
			get { return (MainAdmin)GetPreference(new MainAdmin()); }
		}

		/// <summary> Vybraná kategorie kořenové kolekce.</summary>
		public CollectionCategorization colCategorization(string colName)
		{
			int number = BitConverter.ToInt32(Crypto.Hash8Core(colName), 0);
			return (CollectionCategorization)GetPreference(new CollectionCategorization(), number);
		}

		#region AUserPrefsSet
		protected override string GetVariable(int userID, string varName, int varIdx)
		{
			return PrefsUtils.GetVariable(userID, new PrefKey(varName, varIdx));
		}

		protected override void SetVariable(int userID, string varName, int varIdx, string value)
		{
			PrefsUtils.SetVariable(userID, new PrefKey(varName, varIdx), value);
		}

		protected override void ClearAll(int userID)
		{
			PrefsUtils.RemoveUserPrefs(userID);
		}
		#endregion

		/// <summary> Pozice posuvníků, rozbalené skupiny stromu a výšky textových polí.</summary>
		public class MainAdmin
		{
			public int barAposition { get; set; } = MainResizeHelper.barAdefaultPos;
			public int barBposition { get; set; } = MainResizeHelper.barBdefaultPos;
			/// <summary> Indexy rozbalených skupin spojené "^^".</summary>
			public string groupsExpanded { get; set; } = "";
			public InputHeights inputHeights { get; set; } = new InputHeights();

			public void CopyFrom(MainAdmin p)
			{
				barAposition = p.barAposition;
				barBposition = p.barBposition;
				groupsExpanded = p.groupsExpanded;
				inputHeights = new InputHeights(p.inputHeights);
			}
		}

		/// <summary> Kategorie, podle které se filtruje kolekce.</summary>
		public class CollectionCategorization
		{
			public int categoryID { get; set; }
		}

		/// <summary> Jméno a číslo předvolby pro PrefsUtils; platí neomezeně.</summary>
		private class PrefKey : IPref
		{
			public PrefKey(string name, int number)
			{
				this.name = name;
				subName = number.ToString();
			}

			public TimeSpan cacheDuration { get { return _cacheDuration; } }
			public TimeSpan dbDuration { get { return TimeSpan.MaxValue; } }
			public string name { get; private set; }
			public string subName { get; private set; }
		}
	}
}
