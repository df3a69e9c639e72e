using System;
using System.Web;
using GalviRen;


namespace Bet.AppBase.UI {
	public class CookieUtils {

		/// <summary>
		/// Vrati hodnotu cookie zadaneho jmena. Tato metoda sestavi aktualni cookies zohledneni
		/// jiz provedene akce Response.Cookies (setcookies se total nekdy provadi pozde, az pri
		/// generovani response - pak by se ale meli prohledavat, v pripade, ze se react metodou
		/// cookiejs.setup, i hash tabulky v JavaScriptu)		
		/// </summary>
		/// <param name="name">cookie name</param>
		/// <returns>cookie value</returns>
		public static String CookieValue(String name)
		{
			HttpContext currentContext = HttpContext.Current;
			String result;
			if (Arr.Contains(currentContext.Response.Cookies.AllKeys, name))
			{
				result = currentContext.Response.Cookies[name].Value;
			}
			else if (currentContext.Request.Cookies[name] != null)
			{
				result = currentContext.Request.Cookies[name].Value;
			}
			else
			{
				result = null;
			}

			return result;
		}

	}
}
