namespace Bet.JellyPot.Admin
{
	/// <summary> Přístup k předvolbám uživatelů administrace.</summary>
	public static class UserPrefs
	{
		/// <summary> Předvolby přihlášeného uživatele.</summary>
		public static UserPrefsSet Current
		{
			get { return ForUser(Glob.User.userID); }
		}

		/// <summary> Předvolby daného uživatele; 0 je anonymní administrátor.</summary>
		public static UserPrefsSet ForUser(int userID)
		{
			return new UserPrefsSet(userID);
		}
	}
}
