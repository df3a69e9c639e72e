/*
 * Turns on ASP.NET server output caching for the current response when the global output-cache
 * setting is enabled and covers this user. It also registers ValidateCacheOutput, so each later
 * request re-checks whether the cached copy may be served.
 */
using System.Web;
using System.Web.UI;
using GalviRen;
using System;

namespace Bet.JellyPot.UI
{
	public class CacheControl : Control
	{
		public int duration { get; set; }

		public CacheControl() {
			duration = Glob.OutputCache.duration;

			if(Glob.OutputCache.isEnabled && (Glob.OutputCache.isForAllUsers || Glob.CurrentRequest.User.isAnonymous)) {
				HttpCachePolicy cache = HttpContext.Current.Response.Cache;
				cache.SetCacheability(HttpCacheability.Server); // Response is cachable
				cache.SetMaxAge(TimeSpan.FromSeconds(duration)); // duration of cache
				// Every query-string parameter varies the cache key, so different GET parameters
				// get separate entries.
				cache.VaryByParams["*"] = true; // make vairy by * get parameters

				cache.AddValidationCallback(new HttpCacheValidateHandler(ValidateCacheOutput), null);
			}
		}

		/// <summary>
		/// With caching switched off the cached copy is invalidated. Non-GET requests get
		/// IgnoreThisRequest, which serves them fresh while keeping the copy. A no-cache request
		/// header (unless configured to be ignored), or a signed-in user without the all-users
		/// setting, also invalidates.
		/// </summary>
		public static void ValidateCacheOutput(HttpContext context, Object data, ref HttpValidationStatus status) {
			if(!Glob.OutputCache.isEnabled) {
				status = HttpValidationStatus.Invalid;
			}
			else {
				status = HttpValidationStatus.Valid;
				if(!Strings.Compare(HttpContext.Current.Request.HttpMethod, "get", Case.Insenzitive)) {
					status = HttpValidationStatus.IgnoreThisRequest;
					return;
				}
				if(!Glob.OutputCache.ignoreNoCacheHeader && context.Request.Headers["Cache-Control"] == "no-cache") {
					status = HttpValidationStatus.Invalid;
					return;
				}
				if(!Glob.CurrentRequest.User.isAnonymous && !Glob.OutputCache.isForAllUsers) {
					status = HttpValidationStatus.Invalid;
					return;
				}
			}
		}
	}
}
