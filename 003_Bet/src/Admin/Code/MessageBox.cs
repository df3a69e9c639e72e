/*
 * Carries one status message per request from code to rendering: Show stores the type and text key
 * in HttpContext.Current.Items, and every MessageBox reads that entry when it renders. So all
 * instances on the page show the same message, and none renders anything when Show was not called
 * in that request.
 */
using System;
using System.Web;
using GalviRen;
using Bet.AppBase.UI;

namespace Bet.JellyPot.Admin
{
	public class MessageBox:Span
	{
		public static void Show(MsgType type, string textNode)
		{
			MsgInfo mi = new MsgInfo(type, textNode);
			HttpContext.Current.Items[Cx.MessageBoxContent] = mi;
		}

		protected class MsgInfo
		{
			public MsgType type { get; protected set; }
			public string textNode { get; protected set; }

			public MsgInfo(MsgType type, string textNode)
			{
				this.type = type;
				this.textNode = textNode;
			}
		}

		public enum MsgType
		{
			Ok, Err
		}

		public MessageBox(): base()
		{
			tag = "span";
		}

		protected override void Render(System.Web.UI.HtmlTextWriter w)
		{
			MsgInfo mi = (MsgInfo)HttpContext.Current.Items[Cx.MessageBoxContent];
			if (mi == null)
			{
				return;
			}

			// The stored textNode is a key into the admin texts, not the text that is shown.
			Text = TextUtils.GetAdminText(mi.textNode);

			if (mi.type == MsgType.Ok)
			{
				CssUtils.AddClass(this, "ok message in");
			}
			else if (mi.type == MsgType.Err)
			{
				CssUtils.AddClass(this, "error message in");
			}
			base.Render(w);
		}
	}
}
