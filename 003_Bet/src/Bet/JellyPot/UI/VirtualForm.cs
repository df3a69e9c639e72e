/*
 * Builds div-based form elements that count themselves per request during Init. At Load they
 * switch on client-side Enter handling only when more than one such form exists. The count lives
 * in the request items, and controls normally finish Init before Load runs, so each Load handler
 * sees the full count.
 */
using System;
using System.Web.UI;

using GalviRen;

using static Bet.JellyPot.Admin.JsJellyLib;

namespace Bet.JellyPot.UI
{
	public class VirtualForm : BaseElem
	{
		public string tag { get { return _tag; } set { _tag = value; } }

		//============================================

		public static void Register(BaseElem c)
		{
			int v = System.Web.HttpContext.Current.Items[Cx.VirtualForms].ToInt();

			// počet vnitřních formulářů
			v++;

			// pokud jsou formuláře použity, budou nastaveny jejich atributy
			System.Web.HttpContext.Current.Items[Cx.VirtualForms] = v;

			c.Load += new EventHandler(ControlLoad);
		}

		//============================================

		protected static void ControlLoad(object sender, EventArgs e)
		{
			int v = System.Web.HttpContext.Current.Items[Cx.VirtualForms].ToInt();
			// With only one form nothing changes. With two or more, every registered element gets
			// the client library and the onkeydown handler.
			if(v >1)
			{
				BaseElem c = (BaseElem)sender;	// odesílatel eventu
				ClientLib.Register();
				c.onkeydown = "BetJs.Jelly.Client.OnEnter(this, event);";
			}
		}

		//============================================

		public VirtualForm() : base()
		{
			_defaultTag = "div";
			this.EnableViewState = true;
		}

		//============================================

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			VirtualForm.Register(this);
		}

		//============================================
	}
}
