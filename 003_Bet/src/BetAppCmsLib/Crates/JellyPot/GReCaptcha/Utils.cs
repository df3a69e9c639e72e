using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;
using GalviRen;

namespace Bet.JellyPot.GReCaptcha
{
	/// <summary>
	/// Rozne pomocne a obecne funkce.
	/// </summary>
	public class Utils
	{
		/// <summary>
		/// Adresa, na kterou se posila dotaz na kontrolu reCaptcha.
		/// </summary>
		public static String url
		{
			get { return RuntimeConfig.Current.GetNodeValue("/NonFormal/GReCaptcha/@url"); }
		}

		/// <summary>
		/// Klic pro vlozeni captchy na WWW a JS. Musi odpovidat defaultni domene.
		/// </summary>
		public static String siteKey
		{
			get { return RuntimeConfig.Current.GetNodeValue("/NonFormal/GReCaptcha/@siteKey"); }
		}

		/// <summary>
		/// Tajny klic pro kontrolu vysledku reCaptcha.
		/// </summary>
		public static String secretKey
		{
			get { return RuntimeConfig.Current.GetNodeValue("/NonFormal/GReCaptcha/@secretKey"); }
		}

		/// <summary>
		///  Na zaklade zavolani serveru provede overeni správnosti reCaptcha kódu.
		///  Parametr code je zaslaný kód Re-Captcha, který je ve formuláři jako jeden z jeho položek.
		/// </summary>
		public static Boolean VerifyReCaptchaCode(String code)
		{
			HttpWebRequest req;

			String recaptchaResult = null;

			try
			{
				req = (HttpWebRequest)WebRequest.Create(url);
			}
			catch (UriFormatException ufex)
			{
				throw new Exception("Wrong url for reCaptcha verification.", ufex);
			}
			req.KeepAlive = false;
			req.AllowAutoRedirect = true;
			req.Method = "POST";
			req.ContentType = "application/x-www-form-urlencoded";

			ArgKeyValuePairs szEncodedInput = new ArgKeyValuePairs();
			szEncodedInput.Add("secret", secretKey);
			szEncodedInput.Add("response", code);
			Byte[] buf = Encoding.ASCII.GetBytes(szEncodedInput.ToString());
			req.ContentLength = buf.Length;
			using (Stream reqStream = req.GetRequestStream())
			{
				reqStream.Write(buf, 0, buf.Length);
			}
			try
			{
				using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
				{
					if (resp.StatusCode == HttpStatusCode.OK)
					{
						String reader = null;
						using (StreamReader writer = new StreamReader(resp.GetResponseStream(), Encoding.GetEncoding("utf-8")))
						{
							reader = writer.ReadToEnd();
							writer.Close();
						}
						recaptchaResult = reader;
					}
					else
						throw new Exception(String.Format("Captcha response error (Ex 69): {0} {1}",
							resp.StatusCode, resp.StatusDescription));
					resp.Close();
				}
			}
			catch (WebException ex)
			{
				throw new Exception("Captcha common error (Ex 75)", ex);
			}
			catch (Exception ex)
			{
				throw new Exception("Captcha common error (Ex 78)", ex);
			}
			finally
			{
				req.Abort(); req = null;
			}
			// 'success': false, 'error-codes': ['missing-input-secret'] // secret chybely
			// 'success': false, 'error-codes': ['missing-input-response'] // PublicKey chybel

			String strn = Strings.RemoveWhitespaces(recaptchaResult);
			Boolean result = Strings.Contains(strn, "\"success\":true", Case.Insenzitive);
			return result;
		}

		/// <summary>
		/// Interni trida pro tvorbu zasilaneho Query Stringu.
		/// </summary>
		private class ArgKeyValuePairs
		{
			/// <summary>
			/// Seznam jednotlivych polek QS.
			/// </summary>
			private List<String> args;

			/// <summary>
			/// N/A
			/// </summary>
			public void Add(String key, String value)
			{
				args.Add(String.Format("{0}={1}", key, Uri.EscapeDataString(value ?? "")));
			}

			/// <summary>
			/// N/A
			/// </summary>
			public ArgKeyValuePairs()
			{
				args = new List<String>();
			}

			/// <summary>
			/// Vrati string reprezentujci QS.
			/// </summary>
			public override String ToString()
			{
				return Strings.Join("&", args.ToArray());
			}

			/// <summary>
			/// Vrati string reprezentujci QS.
			/// </summary>
			public String ToString(String delim)
			{
				if (args.Count == 0)
					return "";
				return delim + Strings.Join("&", args.ToArray());
			}
		}
	}
}
