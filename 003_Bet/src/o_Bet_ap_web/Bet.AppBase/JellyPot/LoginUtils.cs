using System;
using System.Web;
using GalviRen;
using Bet.Xml;
using Bet.AppBase.UI;

namespace Bet.JellyPot
{
	/// <summary>
	/// Staticka trida s metodami pro login uzivatele
	/// </summary>
	public class LoginUtils
	{
		protected LoginUtils()
		{
		}

        /// <summary>
        /// Vraci true, pokud je definovany systov uzivatelu tak, ze
        /// na danou URL nemuze prohlizet stranky bez prihlaseni
        /// </summary>
        /// <returns></returns>
        public static bool IsUsers()
        {
            return IsUsers(false);
        }

        public static bool IsUsers(bool reload)
        {
            if (HttpContext.Current == null)
                return true;
            bool isUsers = false;
            object o = HttpContext.Current.Cache[Ca.IsUsers];
            if (o == null || reload)
            {
                isUsers = UserDbUtils.IsUsersDefined();
                HttpContext.Current.Cache.Insert(Ca.IsUsers, isUsers, null, DateTime.Now.AddMinutes(15), TimeSpan.Zero);
            }
            else
            {
                isUsers = (bool)o;
            }
            return isUsers;
        }
		#region Prihlasovani

        /// <summary>
		/// Prihlaseni uzivatele
		/// </summary>
        /// <param name="login">jmeno uzivale</param>
        /// <param name="pwd">heslo v nezakodovane podobe</param>
        /// <returns>true, pokud prihlaseni prebehlo v poradku, jinak false</returns>
		public static bool Login(string login, string pwd)
		{
			return Login(login, pwd, false);
		}

        /// <summary>
        /// Prihlaseni uzivatele
        /// </summary>
        /// <param name="login"></param>
        /// <param name="pwd"></param>
        /// <param name="asPemanent"></param>
        /// <returns></returns>
        public static bool Login(string login, string pwd, bool asPemanent)
        {
            int userID = UserDbUtils.Login(login, pwd);
            if (userID > 0)
            {
                AuthentizeUtils.SaveAuthCookie(userID, asPemanent);
                Autentize();
            }
            return userID > 0;
        }

        /// <summary>
        /// Odhlaseni uzivatele
        /// </summary>
		public static void LogOff()
		{
            AuthentizeUtils.RemoveAuthCookie();
            Glob.CurrentRequest.SetCurrentUser(UserInfo.Anonymous);
        }

        /// <summary>
        /// Urceni uzivatelovy prav. Vraci UserInfo.
        /// Nastavuje ho taky do HttpContext.Current.User.Identity
        /// Nemusi byt platny uzivatel.
        /// Je to anonym ve specialnich pripadech, napr. spravce 
        /// s neplatnym cookie.
        /// </summary>
        internal static void Autentize()
        {
            UserInfo uInfo = null;
            if (IsUsers())
            {
                int userID = AuthentizeUtils.ManageAuthCookie();
                if (userID > 0)
                {
                    uInfo = UserInfo.Get(userID);
                }
                if (uInfo == null || uInfo.access != UserAccess.Allowed)
                {
                    uInfo = UserInfo.Anonymous;
                }
            }
            else
            {
                uInfo = UserInfo.AnonymousAllRigths;
            }
            Glob.CurrentRequest.SetCurrentUser(uInfo);
        }
        #endregion
	}
}
