/*
 * Reads the whole request body as text, rewinding the stream first so earlier reads do not shorten
 * it.
 */
using System;
using System.IO;
using System.Web;


namespace Bet.AppBase.UI {
	public class HttpUtils {

		public static String GetRequestBody()
		{
			var inputStreamReader = new StreamReader(HttpContext.Current.Request.InputStream);
			inputStreamReader.BaseStream.Seek(0, SeekOrigin.Begin);
			return inputStreamReader.ReadToEnd();
		}

	}
}
