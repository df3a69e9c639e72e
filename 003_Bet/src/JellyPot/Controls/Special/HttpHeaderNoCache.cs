using System.Web.UI;
using GalviRen;
using System;
using System.Web;
using Bet.AppBase.UI;

namespace Bet.JellyPot.UI
{
    /// <summary>
	/// Daný control vloží do HTTP response hlavičku pro nastavení HTTP cache stránek na no cache
	/// </summary>
	public class HttpHeaderNoCache : Control
	{
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            PageUtils.Expires();
        }

        protected override void Render(HtmlTextWriter w)
        {
        }
    }
}
