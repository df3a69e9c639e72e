/*
 * Keeps per-request page state in HttpContext.Items and adds no-cache response headers. IsAjax
 * stores its flag there, and Expires writes its headers at most once per request.
 */
using System;
using System.Web;
using System.Web.UI;
using GalviRen;

namespace Bet.AppBase.UI
{
	public class PageUtils
	{
		
		protected const string IsAjaxKey = "SWERIsAjax";

		protected PageUtils()
		{
		}

		public static bool IsAjax
		{
			get { return Conv.ToBool(HttpContext.Current.Items[IsAjaxKey]); }
			set { HttpContext.Current.Items[IsAjaxKey] = value; }
		}

		public static bool omitControlJsLibs { get; set; }

		public static void Expires() {
			// The Items marker stops repeated calls in one request from appending each header
			// again.
			if (!Conv.ToBool(HttpContext.Current.Items["CxAppBaseExpires"]))
			{
				HttpContext.Current.Response.AppendHeader("Last-Modified", Conv.ToRfc1123DateTimeWithTimeZone(DateTime.Now));
				// A fixed past date makes the response count as already expired.
				HttpContext.Current.Response.AppendHeader("Expires", Conv.ToRfc1123DateTimeWithTimeZone(new DateTime(1990, 01, 01)));
				HttpContext.Current.Response.AppendHeader("Pragma", "no-cache");
				HttpContext.Current.Response.AppendHeader("Cache-Control", "no-store, no-cache, must-revalidate");
				HttpContext.Current.Items["CxAppBaseExpires"] = true;
			}
		}

	}

}
