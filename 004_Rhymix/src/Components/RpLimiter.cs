/*
 * Renders a span saying how many records were found. When Count is above defaultLimit and limiting
 * is active, it also adds a warning and a "show all" link that calls BetJs.Controls.Sort.ZmenLimit
 * with the limiter's ID. Each limiter adds itself to a per-request list in HttpContext.Items
 * during OnInit. A repeater later finds it through GetLimiter, which also names the hidden field
 * and reads its posted value. Count must be set through SetCount before rendering, because OnInit
 * resets it to zero.
 */
using System;
using System.Collections.Generic;
using System.Web;
using GalviRen;

namespace Bet.AppBase.UI
{
	public class RpLimiter : Div
	{

		public int defaultLimit { get; set; }
		protected string limiterID { get; set; }
		public string forRepeater { get; set; }
		protected bool valueWasSet;

		/// <summary>
		/// A hidden value of 0 means limiting is on; any other value turns it off. The setter marks
		/// the value as set, so InitLimiter will not replace it with the posted one.
		/// </summary>
		public bool isLimitative
		{
			get { return hLimit.Value == 0 && defaultLimit > 0; }
			set
			{
				hLimit.Value = value ? 0 : 1;
				valueWasSet = true;
			}
		}

		protected HiddenInt hLimit;

		public int Count { get; protected set; }
		protected int _limiterIdx;

		public void SetCount(int c)
		{
			Count = c;
		}

		public RpLimiter()
		{
			_defaultTag = "span";
			hLimit = new HiddenInt();
			defaultLimit = 200;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			_limiterIdx = RegisterLimiter(this);
			Count = 0;
		}

		protected override void OnLoad(EventArgs e)
		{
		}

		/// <summary>
		/// Returns the limiter's position in this request's registration order, e.g. 0 for the
		/// first limiter.
		/// </summary>
		internal static int RegisterLimiter(RpLimiter rpc)
		{
			var ps = (List<RpLimiter>) HttpContext.Current.Items["RpLimiters"];
			if (ps == null)
			{
				ps = new List<RpLimiter>();
				HttpContext.Current.Items["RpLimiters"] = ps;
			}
			ps.Add(rpc);
			return ps.Count - 1;
		}

		/// <summary>
		/// A non-empty repeaterID is matched case-insensitively against forRepeater. Later matches
		/// overwrite earlier ones, so the last registered match wins. If nothing matches, the last
		/// limiter with no forRepeater is used instead.
		/// </summary>
		internal static RpLimiter GetLimiter(string repeaterID)
		{
			RpLimiter res = null;
			var ps = (List<RpLimiter>) HttpContext.Current.Items["RpLimiters"];
			if (ps == null || ps.Count < 1)
				return null;
			if (repeaterID != null && repeaterID != "")
			{
				foreach (var rp in ps)
				{
					if (string.Compare(rp.forRepeater, repeaterID, true) == 0)
						res = rp;
				}
			}

			if (res == null)
			{
				foreach (var rp in ps)
				{
					if (rp.forRepeater == null)
						res = rp;
				}
			}

			if (res != null)
				res.InitLimiter(repeaterID);
			return res;
		}

		protected void InitLimiter(string repeaterID)
		{
			// The hidden field's ID and the name read from the request are the same, so a posted
			// value comes back into the same limiter.
			limiterID = "hLimiter-" + repeaterID;
			hLimit.ID = limiterID;
			if (!valueWasSet)
				hLimit.Value = Conv.ToInt(Page.Request[limiterID]);
		}

		protected override void Render(System.Web.UI.HtmlTextWriter w)
		{
			base.Render(w);
			// The hidden field is written after the span, outside it.
			if (hLimit != null)
				hLimit.RenderControl(w);
			JsLibs.Controls.ControlsMain.Register();

		}

		/// <summary>
		/// Picks the plural form from Count: 0, 1, 2 to 4, or 5 and above; a negative Count throws.
		/// The trailing period is removed, then either put back or replaced by the warning.
		/// </summary>
		protected override void RenderContents(System.Web.UI.HtmlTextWriter w)
		{
			var lim = Count > defaultLimit && isLimitative;
			string t;
			if (Count == 0)
				t = TxtUtils.AppBaseText("AppBase/Limiter/Count0", "Nebyly nalezeny žádné záznamy.");
			else if (Count == 1)
				t = TxtUtils.AppBaseText("AppBase/Limiter/Count1", "Byl nalezen 1 záznam.");
			else if ((Count == 2) || (Count == 3) || (Count == 4))
				t = String.Format(TxtUtils.AppBaseText("AppBase/Limiter/Count2", "Byly nalezeny {0} záznamy."), Count);
			else if (Count > 4)
				t = String.Format(TxtUtils.AppBaseText("AppBase/Limiter/Count5", "Bylo nalezeno {0} záznamů."), Count);
			else
				throw new WrongImplementationException("Ex 183");
			string onc = null;
			t = Strings.RemoveSuffix(t, ".");
			if (lim)
			{
				var msg = Strings.FirstToLower(TxtUtils.AppBaseText("AppBase/Limiter/ShowOnlyTop", "Zobrazuji pouze prvních {1} záznamů."));
				var txt = TxtUtils.AppBaseText("AppBase/Limiter/ShowAll", "zobrazit vše");
				onc = string.Format("BetJs.Controls.Sort.ZmenLimit('{0}')", limiterID);
				t +=
					", <span class=\"rpLimiterWarn\">" + msg
						+ "</span> | <span class=\"linkHover svZeleny rpLimiterLink\" onclick=\"" + onc + "\">" + txt + "</span>";
			}
			else
				t += ".";

			// Fills {0} with Count, {1} with defaultLimit and {2} with the onclick script. For
			// example, Count 350 with defaultLimit 200 and hidden value 0 gives a warning about
			// showing only the first 200.
			t = String.Format(t, Count, defaultLimit, onc);

			if (lim)
				t = String.Format("<span class=\"rpLimiterWarnBox\">{0}</span>", t);
			w.Write(t);
		}
	}
}
