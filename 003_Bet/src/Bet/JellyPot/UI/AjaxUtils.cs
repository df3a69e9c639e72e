/*
 * Collects the AjaxContent controls selected for the current request and writes their combined
 * content as one JSON response. Registration keeps a per-request list in HttpContext.Items. The
 * first registration hooks the page's Init event, which ASP.NET raises after its child controls'
 * Init, so BindContents sees every registered control. The remaining helpers turn child controls
 * into JSON values.
 */
using System;
using System.Collections.Generic;
using Bet.AppBase.UI;
using System.Web;
using System.Web.UI;
using GalviRen;

namespace Bet.JellyPot.UI
{
	public static class AjaxUtils
	{
		public static void RegisterForResponse(AjaxContent c) {
			List<AjaxContent> l = (List<AjaxContent>)HttpContext.Current.Items[Cx.AjaxContents];
			if (l == null) {
				l = new List<AjaxContent>();
				HttpContext.Current.Items.Add(Cx.AjaxContents, l);
				c.Page.Init += Page_Init;
			}
			l.Add(c);
		}

		private static void Page_Init(object sender, EventArgs e) {
			BindContents();
		}

		public static void BindContents() {
			List<AjaxContent> l = (List<AjaxContent>)HttpContext.Current.Items[Cx.AjaxContents];
			Json root = new Json();
			foreach (AjaxContent c in l) {
				// Each control's content is stored under its key; keys "list" and "detail" give an
				// object with those two members.
				root[c.key] = c.GetContent();
			}
			HttpContext.Current.Response.ContentType = "application/json";
			if (Glob.runMode == RunMode.Debug) {
				HttpContext.Current.Response.Write(root.ToString(false));
			} else {
				HttpContext.Current.Response.Write(root.ToString(true));
			}
            RedirectUtils.End();
		}

        internal static string GetJsKey(string k) {
            // Keeps the segment after the last dot: "a.b.c" gives "c".
            string[] kk = Strings.Split_ext(k, ".");
            return kk[kk.Length - 1];
        }

        internal static Json GetJsonContent(ControlCollection cc) {
            Json j = new Json();
            foreach (Control c in cc) {
                // Secure regions are tested first and merge their members into the result, adding
                // nothing when they return null. Other JSON controls add one member under their
                // key, and all remaining controls are ignored.
                if (c is JsonSecureRegion) {
                    JsonSecureRegion s = (JsonSecureRegion)c;
                    Json js = s.GetJsonValues();
                    if (js != null) {
                        j.AddRange(js);
                    }
                } else if (c is IJsonControl) {
                    IJsonControl j_c = (IJsonControl)c;
                    JsValue j_v = j_c.GetJsValue();
                    j[j_c.key] = j_v;
                }
            }
            return j;
        }

        internal static JsValue GetJsSingleValue(ControlCollection cc) {
            // Returns the value of the first JSON-capable child only, or null when there is none.
            foreach (Control c in cc) {
                if (c is JsonSecureRegion) {
                    JsonSecureRegion s = (JsonSecureRegion)c;
                    JsValue js = s.GetJsonSingleValue();
                    return js;
                } else if (c is IJsonControl) {
                    IJsonControl j_c = (IJsonControl)c;
                    JsValue j_v = j_c.GetJsValue();
                    return j_v;
                }
            }
            return null;
        }
    }
}
